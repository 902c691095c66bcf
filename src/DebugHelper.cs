using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Class that helps debugging (shows verious debug lines and stuff)
/// </summary>
public class DebugHelper : MonoBehaviour
{
    /// <summary>
    /// creates a point at a given location and explodes with a number of lines
    /// </summary>
    public static void ShowPointExplosion(Vector3 point, Color lineColor, int numberOfLines, float displayTime = 3f, float explosionSize = 1f)
    {
        for (int i = 0; i < numberOfLines; i++)
        {
            Debug.DrawLine(point, point + (Vector3)(Random.insideUnitCircle * explosionSize), lineColor, displayTime);
        }
    }

    /// <summary>
    /// Created on first use through SectionRecording_SectionNames.
    /// </summary>
    private static List<string> m_sectionNames;

    /// <summary>
    /// returns the names of the sections recorded so far
    /// </summary>
    public static List<string> SectionRecording_SectionNames
    {
        get
        {
            if (m_sectionNames == null)
            {
                m_sectionNames = new List<string>();
            }
            return m_sectionNames;
        }
    }

    /// <summary>
    /// reset the recorded section names
    /// </summary>
    public static void SectionRecording_Reset()
    {
        if (m_sectionNames != null) m_sectionNames.Clear();
        // Listeners are told about the reset even when no list exists yet.
        SectionRecording_SectionsUpdated?.Invoke();
    }

    /// <summary>
    /// invoked whenever the recorded sections change
    /// </summary>
    public static UnityAction SectionRecording_SectionsUpdated;

    /// <summary>
    /// Once a section has finished it is saved in here
    /// </summary>
    public static void SectionRecording_RecordSection(string sectionName)
    {
        SectionRecording_SectionNames.Add(sectionName);
        SectionRecording_SectionsUpdated?.Invoke();
    }

    /// <summary>
    /// returns up to maxNames of the last recorded section names, newest first
    /// </summary>
    public static string SectionRecording_LastNames(int maxNames)
    {
        List<string> history = SectionRecording_SectionNames;
        string historyString = "Sections: ";
        if (history.Count > 0)
        {
            // Walks backwards from the end, so the newest section appears first and at most
            // maxNames are shown.
            for (int i = 0; i < maxNames; i++)
            {
                if (i >= history.Count) break;
                historyString += "\n" + history[history.Count- 1 - i];
            }
        }
        else
        {
            // An empty history gives "Sections: None".
            historyString += "None";
        }

        return historyString;
    }
}
