/*
 * Shows the five newest recorded section names in this object's Text. It rebuilds the text
 * whenever DebugHelper reports that the recorded sections changed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SectionsDisplay : MonoBehaviour
{
    private Text m_myText;


    // Use this for initialization
    void Awake()
    {
        // On a fresh component the text is empty, so SetUp runs and subscribes.
        if (!IsSetUp())
        {
            SetUp();
        }
        else
        {
            SetDisplay();
        }
    }

    private bool IsSetUp()
    {
        return m_myText != null;
    }

    private void SetUp()
    {
        if (GetComponent<Text>())
        {
            m_myText = GetComponent<Text>();
            // Plain assignment replaces any handler already held, so only this display is
            // notified.
            DebugHelper.SectionRecording_SectionsUpdated = SetDisplay;
            SetDisplay();
        }
        else
        {
            Debug.LogError("ERROR: This object has not been set up correctly!? ensure an animator and text component are attached.");
            DestroyImmediate(this.gameObject);
        }
    }

    private void OnDestroy()
    {
        // Removes the handler so the static callback no longer calls into a destroyed display.
        DebugHelper.SectionRecording_SectionsUpdated -= SetDisplay;
    }

    private void SetDisplay()
    {
        m_myText.text = DebugHelper.SectionRecording_LastNames(5);
    }
}
