/*
 * Writes SaveData's total star count into this object's Text every frame, looking up the Text once
 * and caching it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TotalStarsDisplay : MonoBehaviour {
    private Text _myText;
    Text MyText {
        get {
            if (_myText == null) {
                _myText = GetComponent<Text>();
            }
            return _myText;
        }
    }

    void Update() {
        MyText.text = SaveData.Instance.TotalStars.ToString();
    }
}
