/*
 * Shows a character's name through a localized label, skipping the first call when ignoreFirst is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaSetName : MonoBehaviour
{
    public LocalizationLabel_Format text;
    public bool ignoreFirst = true;
    bool firstIgnored = false;

    public void setToCharacter(CharacterAsset asset)
    {
        if (ignoreFirst && firstIgnored == false)
        {
            firstIgnored = true;
            return;
        }
        text.PopulateText(asset.name);
    }
}
