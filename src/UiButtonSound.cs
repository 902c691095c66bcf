/*
 * On Awake, adds a click listener to the Button that plays the buttonSound choice through
 * MusicManager.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UiButtonSound : MonoBehaviour {
    public MusicManager.ButtonTypes buttonSound;

    void Awake() {
        if(GetComponent<Button>()){
            // The lambda reads buttonSound at click time, so later changes to the field take
            // effect.
            GetComponent<Button>().onClick.AddListener(() => MusicManager.PlayButtonSound(buttonSound));
        }
        
    }
}
