/*
 * Singleton-style holder of a played flag, located by a scene search on first access; Awake sets
 * the flag, so HasUserPlayed returns true afterwards.
 */
using UnityEngine;

public class HasPlayed : MonoBehaviour {

	private bool played;

	static HasPlayed m_Instace = null;

	public static HasPlayed Instance {
		get {
			if( m_Instace == null ) {
				m_Instace = FindObjectOfType(typeof(HasPlayed)) as HasPlayed;
				if( m_Instace == null ) {
					Debug.LogError("ERROR: No HasPlayed in scene!");
				}
			}

			return m_Instace;
		}
	}

	void Awake(){
		if(!played)
			played = true;
	}

	public bool HasUserPlayed(){
		return played;
	}
}
