/*
 * Keeps one instance per scene and exposes the Camera on its GameObject through the static Cam.
 * Instance uses FindObjectOfType when it is read before any Awake has set it. A second instance's
 * Awake destroys its own GameObject.
 */
using UnityEngine;

public class UI_HudCamLink : MonoBehaviour {
    private static UI_HudCamLink _inst;
    public static UI_HudCamLink Instance {
        get {
            if (_inst == null) {
                var hudCams = FindObjectOfType<UI_HudCamLink>();
                if (hudCams) {
                    hudCams.SetInstance();
                }
            }
            return _inst;
        }
    }

    public static Camera Cam {
        get;
        private set;
    }

    void SetInstance() {
        _inst = this;
        // Cam is null if this GameObject has no Camera.
        Cam = GetComponent<Camera>();
    }

    void Awake() {
        if (_inst != null && _inst != this) {
            Debug.LogError("Multiple hud cams in scene");
            Destroy(gameObject);
        }
        else {
            SetInstance();
        }
    }


}
