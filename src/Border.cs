/*
 * Sizes a bordered section. A MeshRenderer on this object is stretched to a whole number of
 * section heights and given its own copy of baseMaterial, tiled so the texture keeps its
 * proportions. The border can also be lifted so its base sits at the parent's origin, and it is
 * flanked by two box colliders. SetHeight runs the steps in the order scale, material, position,
 * colliders, and each step reads the scale the one before it wrote. IsSetUp (a renderer plus a
 * baseMaterial) guards every step, and Awake removes the whole object when it fails.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class Border : MonoBehaviour {

    // ~~~~~~~~~~~~~~~~~~~~ Public Vars ~~~~~~~~~~~~~~~~~~~~ //
    public Material baseMaterial;

    // ~~~~~~~~~~~~~~~~~~~~ Vars ~~~~~~~~~~~~~~~~~~~~ //
    MeshRenderer _renderer = null;
    /// <summary>
    /// When true, SetPositionZero moves the border so its centre sits half its y scale above the
    /// parent's origin; this needs the border to have a parent.
    /// </summary>
    public bool positionBaseAtZero = true;
    public int borderPixelsPerUnit = 50;

    /// <summary>
    /// Height of one section in local scale units; SetHeight multiplies it by the requested section
    /// count.
    /// </summary>
    [Range(0,2)]
    public float sectionHeight = 1;

    // ~~~~~~~~~~~~~~~~~~~~ Properties ~~~~~~~~~~~~~~~~~~~~ //
    private MeshRenderer BorderRenderer
    {
        // Looks up the MeshRenderer once and caches it; if there is none it logs and returns null,
        // which makes both IsSetUp and MaterialIsSet false.
        get
        {
            if(_renderer == null)
            {
                if(GetComponent<MeshRenderer>())
                {
                    _renderer = GetComponent<MeshRenderer>();
                }
                else
                {
                    Debug.LogError("[Section Border] border requires a mesh renderer component!");
                }
            }

            return _renderer;
        }
    }

    public bool MaterialIsSet
    {
        get
        {
            return BorderRenderer != null && BorderRenderer.sharedMaterial != null;
        }
    }

    bool IsSetUp
    {
        get
        {
            return ( BorderRenderer != null && baseMaterial != null );
        }
    }

    /// <summary>
    /// Width scale that makes one texture width span the border: a 100-pixel-wide texture at 50
    /// pixels per unit gives 2. Falls back to 1 when not set up.
    /// </summary>
    public float ScaleMultiplier
    {
        get
        {
            if(IsSetUp)
            {
                return (float)baseMaterial.mainTexture.width / (float)borderPixelsPerUnit;
            }
            else
            {
                return 1;
            }
        }
    }

    // ~~~~~~~~~~~~~~~~~~~~ Functions ~~~~~~~~~~~~~~~~~~~~ //
    void Awake()
    {
        // A border with no renderer or no baseMaterial is removed at once; otherwise its material
        // copy and tiling are prepared from the scale it already has.
        if(!IsSetUp)
        {
            Debug.LogError("[Section Border] Destroying border as not set up correctly!");
            GameObject.DestroyImmediate(gameObject);
        }
        else
        {
            SetMaterialToSize();
        }
    }

    /// <summary>
    /// Removes the Collider2D components on this object and destroys the first child, then builds a
    /// new "colliders" child with two 0.3 by 1 boxes at local x -1 and +1. Destroy is deferred to
    /// the end of the frame, so the old child still exists while the new one is added.
    /// </summary>
    void SetColliders()
    {
        // remove old colliders
        foreach (Collider2D col in GetComponents<Collider2D>())
        {
            Destroy(col);
        }
        if (transform.childCount > 0)
        {
            Destroy(transform.GetChild(0).gameObject);
        }

        GameObject colliders = new GameObject("colliders");
        BoxCollider2D tempBoxC; //blank var to work with, edited and added each iteration
        tempBoxC = colliders.AddComponent<BoxCollider2D>();
        tempBoxC.offset = new Vector2( -1, 0);
        tempBoxC.size = new Vector2(0.3f, 1f);

        tempBoxC = colliders.AddComponent<BoxCollider2D>();
	    tempBoxC.offset = new Vector2(1, 0);
	    tempBoxC.size = new Vector2(0.3f, 1f);

        colliders.transform.localScale = new Vector3(1, 1, 1);
	    // Keeping world position makes the child's local scale cancel an unrotated border's scale;
	    // the lines below reset only y to 1, so the boxes stretch with the border's height while
	    // their x offsets and widths ignore its width scale.
	    colliders.transform.SetParent(transform, true);
        colliders.transform.localPosition = Vector3.zero;
        Vector3 tempScale = colliders.transform.localScale;
        tempScale.y = 1;
        colliders.transform.localScale = tempScale;
    }

    /// <summary>
    /// Sets the border to newHeight sections, then refreshes everything derived from its scale.
    /// Heights of zero or less, and a border that is not set up, are logged and ignored.
    /// </summary>
    public void SetHeight(int newHeight)
    {
        if(!IsSetUp || newHeight <= 0)
        {
            Debug.LogError("[Section Controller] Cant set section hight until set up");
            return;
        }

        // Example: newHeight 3 with sectionHeight 1.5 gives a y scale of 4.5; x comes from
        // ScaleMultiplier.
        BorderRenderer.transform.localScale = new Vector3(1 * ScaleMultiplier, newHeight * sectionHeight, 1);
        // Tiling, position and colliders all read the scale written above, so they must run after
        // it.
        SetMaterialToSize();
        SetPositionZero();
        SetColliders();
    }

    /// <summary>
    /// Changes only baseMaterial. The renderer shows a copy, so the new texture appears after the
    /// next SetMaterialToSize, and every Border sharing this baseMaterial is affected.
    /// </summary>
    public void UpdateMaterial( Texture newTexture )
    {
        baseMaterial.mainTexture = newTexture;
    }

    public void SetMaterialToSize()
    {
        if(!IsSetUp)
        {
            
            Debug.LogError("[Section Controller] Cant material untill setup correctly");
            return;
        }

        // apply new material, in place of the copy an earlier call made
        if (MaterialIsSet)
        {
            Destroy(BorderRenderer.sharedMaterial);
        }
        BorderRenderer.sharedMaterial = new Material(baseMaterial);

        // Resets x from the texture width and keeps the current y scale.
        BorderRenderer.transform.localScale = new Vector3(1 * ScaleMultiplier, BorderRenderer.transform.localScale.y, 1);
        // Work out how far we need to stretch it.
        float size_y = BorderRenderer.transform.localScale.y / BorderRenderer.transform.localScale.x;
        float aspectRatio_y = (float)BorderRenderer.sharedMaterial.mainTexture.height / (float)BorderRenderer.sharedMaterial.mainTexture.width;
        
        // Example: a 100x50 texture at 50 pixels per unit gives x scale 2. With y scale 4.5,
        // size_y is 2.25 and the aspect is 0.5, so the texture repeats 4.5 times vertically.
        BorderRenderer.sharedMaterial.mainTextureScale = new Vector2(1, size_y / aspectRatio_y);
    }

    void SetPositionZero()
    {
        if(!IsSetUp)
        {
            Debug.LogError("[Section Controller] Cant set position untill set up correctly");
            return;
        }

        if(positionBaseAtZero)
        {
            if(transform.parent != null)
            {
                // This is the renderer's own transform, so a y scale of 4.5 puts the centre at
                // local y 2.25.
                transform.localPosition = new Vector3(0, transform.localScale.y / 2, 0);
            }
            else
            {
                Debug.LogError("[Section Controller] Cant set position in parent unless this border is a child object");
            }
        }
    }

    /// <summary>
    /// Section count recovered from the y scale: 4.5 / 1.5 gives 3. A sectionHeight of 0 makes this
    /// Infinity or NaN.
    /// </summary>
    public float CurrentHeight_Units
    {
        get {    
            if(IsSetUp)
            {
                return BorderRenderer.transform.localScale.y / UnitHeight;
            }
            else
            {
                Debug.LogError("[Section Border] border needs to be set up correctly before calculations can be made!");
                return 1;
            }
        }
    }

    public float UnitHeight
    {
        get {    
            if(IsSetUp)
            {
                return sectionHeight;
            }
            else
            {
                Debug.LogError("[Section Border] border needs to be set up correctly before calculations can be made!");
                return 1;
            }
        }
    }

    /// <summary>
    /// World-space height including parent scaling; OldSectionController.NextPosition adds it to
    /// stack the next section.
    /// </summary>
    public float CurrentHeight_Size
    {
        get {    
            if(IsSetUp)
            {
                return BorderRenderer.transform.lossyScale.y;

            }
            else
            {
                Debug.LogError("[Section Border] border needs to be set up correctly before calculations can be made!");
                return 1;
            }
        }
    }
}
