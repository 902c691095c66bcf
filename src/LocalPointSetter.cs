/*
 * Places a child transform, point, either mirrored to a left or right side or slid along a
 * horizontal range, depending on myType. Spawn clones this object's own GameObject under a given
 * parent and positions the clone's point. The second Spawn overload also replaces whatever is
 * under point with a new child prefab and wires up optional kill and pass-collider components on
 * it. Side placement keeps the magnitude of point's current x and only changes its sign.
 * Horizontal placement overwrites x from maxHorizontal.
 */
using UnityEngine;

/// <summary>
/// Use to adjust the child gameObject according to left or right
/// </summary>
public class LocalPointSetter : MonoBehaviour {

	/// <summary>
	/// Side mirrors point to the left or right; Horizontal places it within plus or minus
	/// maxHorizontal.
	/// </summary>
	public enum PositionSetType {Horizontal, Side};

	[Header("How to Position")]
	public PositionSetType myType;

	public Transform point;

	[SerializeField]
	private Transform positionForPoints;

	private Direction _mySide;
		public Direction MySide {
			get{ return _mySide;}
		}

	[Header("Horizontal controls")]

	[Range(0,3)]
	public float maxHorizontal;

	private float _myHorizontal;

	public enum SideFlip {FlipRenderer, FlipScale, None};

	[Header("Side controls")]

	public SideFlip howToFlipOnRight = SideFlip.None;


	/// <summary>
	/// Dispatches on myType and ignores the argument that the chosen mode does not use.
	/// </summary>
	public void SetPosition(Direction side, float horizontal) {
		switch (myType) {
		case PositionSetType.Side:
			SetPosition (side);
			break;
		case PositionSetType.Horizontal:
			SetPosition (horizontal);
			break;
		default:
			Debug.LogWarning ("No position set type defined!?");
			break;
		}
	}

	public Vector2 GetLocalPosition (Direction side, float horizontal) {
		switch (myType) {
		case PositionSetType.Horizontal:
			return GetLocalPosition (horizontal);
		case PositionSetType.Side:
			return GetLocalPosition (side);
		default:
			Debug.LogWarning ("No position set type defined!?");
			return Vector2.zero;

		}
	}

	public void SetPosition(Direction side) {
		_mySide = side;

		// Only x changes sign; y comes from point's current local position.
		point.localPosition = GetLocalPosition (_mySide);

		// Flipping and the positionForPoints adjustment run only for the Right side. On that side,
		// positionForPoints ends with a positive world x.
		if (_mySide == Direction.Right) {
			SetOnRight ();
			if (positionForPoints != null) {
				Vector3 p = positionForPoints.position;
				if (side == Direction.Right) {
					p.x = Mathf.Abs (p.x);
				} else {
					p.x = -Mathf.Abs (p.x);
				}
				positionForPoints.position = p;
			}
		}
	}

	/// <summary>
	/// Sets the on right.
	/// </summary>
	private void SetOnRight(){
		// None takes no action here.
		switch (howToFlipOnRight) {
		case SideFlip.FlipRenderer:
			if (point.GetComponent<SpriteRenderer> ())
				point.GetComponent<SpriteRenderer> ().flipX = true;
			else 
				Debug.LogWarning ("No sprite renderer to flip on object (" + gameObject.name + ")");
			break;
		case SideFlip.FlipScale:
			// Unlike FlipRenderer, this writes a negative x scale through GetLocalScale.
			point.localScale = GetLocalScale (_mySide);
			break;
		}
	}

	/// <summary>
	/// Gets the local position.
	/// </summary>
	/// <returns>The local position.</returns>
	/// <param name="atSide">At side.</param>
	private Vector2 GetLocalPosition(Direction atSide){
		if (point == null) {
			Debug.LogWarning ("This Position setter has not been set up correctly");
			return Vector2.zero;
		}

		float m = SideMultiplier (atSide);

		// MultiplyX takes the absolute x, then applies the sign. An x of -0.3 becomes -0.3 on
		// Left, 0.3 on Right and 0 for None.
		return MultiplyX (point.localPosition, m);
	}

	/// <summary>
	/// Gets the local scale.
	/// </summary>
	/// <returns>The local scale.</returns>
	/// <param name="atSide">At side.</param>
	private Vector3 GetLocalScale(Direction atSide){
		if (point == null) {
			Debug.LogWarning ("This Position setter has not been set up correctly");
			return Vector2.zero;
		}

		// The sign is inverted relative to position, so Right gives a negative x scale: a scale x
		// of 1 becomes -1.
		float m = SideMultiplier (atSide) * -1f;
		return MultiplyX (point.localScale, m);
	}

	private Vector3 MultiplyX (Vector3 inVector, float multiplier){
		// Because the absolute value is used first, repeated calls give the same result however
		// often the side changes.
		inVector.x = (Mathf.Abs(inVector.x)) * multiplier;
		return inVector;
	}

	private float SideMultiplier(Direction side){
		switch (side) {
		case Direction.Left:// left
			return -1;
		case Direction.None:// Centre
			return 0;
		case Direction.Right: // right
		// Any other Direction value is treated as Right.
		default:
			return 1;

		}
	}

	///	HORIZONTAL SETTINGS
	private void SetPosition (float horizontalPos) {
		_myHorizontal = horizontalPos;
		point.localPosition = GetLocalPosition (_myHorizontal);
	}

	private Vector2 GetLocalPosition (float atPosition) {

		if (point == null) {
			Debug.LogWarning ("This Position setter has not been set up correctly");
			return Vector2.zero;
		}

		if (atPosition < -1 || atPosition > 1) {
			Debug.LogWarning ("Horizontal position should be supplied between 0-1");
			// Out-of-range values are clamped to -1..1 rather than rejected.
			atPosition = Mathf.Clamp (atPosition, -1, 1);
		}

		Vector2 p = point.localPosition;
		// For example, maxHorizontal 2 and atPosition 0.5 put point at x = 1, keeping its current
		// y.
		p.x = maxHorizontal * atPosition;

		return p;
	}

	/// <summary>
	/// Spawn a prefab from Me - as my child
	/// </summary>
	/// <returns>The spawn.</returns>
	/// <param name="parent">Parent.</param>
	/// <param name="atLocalPoint">At Point.</param>
	/// <param name="onSide">On side.</param>
	public LocalPointSetter Spawn (Transform parent, Vector2 atLocalPoint, Direction onSide, float atHorizontal) {
		if (HasReferences () == false)
			return null;

		// The clone is of this whole GameObject, including this component, so the returned setter
		// has its own copy of point.
		GameObject obj = Instantiate (this.gameObject, parent);

		LocalPointSetter newObj = obj.GetComponent<LocalPointSetter> ();
		newObj.transform.localPosition = atLocalPoint;
		// Both values are passed because the clone's myType decides which one applies.
		newObj.SetPosition (onSide, atHorizontal);

		return newObj;
	}


	public LocalPointSetter Spawn(Transform parent, Vector2 atLocalPoint, Direction onSide, float atHorizontal, GameObject childprefab) {
		LocalPointSetter setter = Spawn(parent, atLocalPoint, onSide, atHorizontal);
		if (setter == null) {
			Debug.LogWarning("spawn failed?");
			return setter;
		}
		
		if (childprefab == null) {
			Debug.LogWarning("No child prefab supplied to spawn function on (" + setter.name + ")");
			return setter;
		}

		// Destroy takes effect at the end of the frame. The old children are removed without
		// disturbing this loop, and the new child is instantiated after the loop, so it is not
		// destroyed.
		foreach (Transform childPoint in setter.point)
			Destroy(childPoint.gameObject);
		
		GameObject child = Instantiate(childprefab, setter.point);
		child.transform.localPosition = Vector3.zero;
		child.transform.localScale = Vector3.one;

		KillOwnerNotifier n = child.GetComponent<KillOwnerNotifier>();
		if(n != null) {
			// The notifier is given the host passed in as parent, not the spawned setter.
			n.ownerToDestroy = parent.gameObject;
		}

		//Know this is a messy handler - if more effects are needed then pass through a type enum
		if(child.CompareTag("Coral")) {
			KillPlayerOnCollide k = child.GetComponent<KillPlayerOnCollide>();
			if (k != null) {
				// Find searches only the setter's direct children for an object with this exact
				// name.
				Transform passCollider = setter.transform.Find("PassCollider");
				if(passCollider != null) {
					k.passCollider = passCollider.GetComponent<Collider2D>();
				}
			}
			
		}
		return setter;
	}

	private bool HasReferences () {

		if (point == null) {
			Debug.LogWarning ("No Local point set on this spawner");
			return false;
		}

		return true;
	}


}
