/*
 * Picks the active language with its font size offset and hands out localized strings in which the
 * markers 000, 111 and 222 become {0}, {1} and {2} and a backslash becomes a newline.
 * SwitchLanguage first switches and saves the language, then selects its details, and raises
 * onChangedLanguage last, so listeners read text in the new language.
 */
using System;
using UnityEngine;

/// <summary>
/// Font size offset for one language; the default entry applies to any language without an
/// override.
/// </summary>
[Serializable]
public class LanguageDetails
{
	public int sizeOffset;
	public LanguageCode language = LanguageCode.EN;
}

public class LocM : MonoBehaviour
{
    public delegate void ChangedLanguage();

    public static event ChangedLanguage onChangedLanguage;

	public static LocM inst = null;

	public LanguageDetails defaultLanguageSetting;
	public LanguageDetails[] overrideLanguageSettings;
	private LanguageDetails currentLanguageDetails;

	private int currentFontSizeOffset = 0;
	
	public bool awake;

	void Awake()
	{
		if (inst == null) {
			inst = this;
			awake = true;

			Debug.Log ("Language: " + Language.CurrentLanguage ());
		} else {
			awake = false;
			return;
		}
	}

	public void SwitchLanguage(LanguageCode newLanguage)
	{
		Language.SwitchLanguage(newLanguage);

		PlayerPrefs.SetString ("LastLang", newLanguage.ToString ());
		PlayerPrefs.Save();

		// Starts from the defaults, which the loop then overrides. If two overrides name the same
		// language, the later one wins.
		currentFontSizeOffset = defaultLanguageSetting.sizeOffset;
		currentLanguageDetails = defaultLanguageSetting;
		for(int i=0;i<overrideLanguageSettings.Length;i++)
		{
			if(overrideLanguageSettings[i].language == newLanguage)
			{
				currentFontSizeOffset = overrideLanguageSettings[i].sizeOffset;
				currentLanguageDetails = overrideLanguageSettings[i];
			}
		}

		Debug.LogError ("*** LM SWITCHING LANGUAGE!");
			// Check if someone is listening
			if( onChangedLanguage != null )
			{
				// Raise an event for everyone listening
				onChangedLanguage();
			}
	}

	public string GetLocalizedString(string id, UnityEngine.UI.Text text)
	{
		
		// For example, "Score 000 of 111\Go" becomes "Score {0} of {1}" followed by a newline and
		// "Go", ready for string.Format.
		string lname = Language.Get (id);
		lname = lname.Replace ("000", "{0}");
		lname = lname.Replace ("111", "{1}");
		lname = lname.Replace ("222", "{2}");
		lname = lname.Replace ("\\", "\n");
		
		return lname;
	}

	public string GetLocalizedStringRaw(string id)
	{
		
		string lname = Language.Get (id);
		lname = lname.Replace ("000", "{0}");
		lname = lname.Replace ("111", "{1}");
		lname = lname.Replace ("222", "{2}");
		lname = lname.Replace ("\\", "\n");
		
		return lname;
	}
	
	public string GetLocalizedStringGUIText(string id, UnityEngine.GUIText text)
	{
		
		string lname = Language.Get (id);
		lname = lname.Replace ("000", "{0}");
		lname = lname.Replace ("111", "{1}");
		lname = lname.Replace ("222", "{2}");
		lname = lname.Replace ("\\", "\n");
		
		return lname;
	}
	
	
	public string GetLocalizedStringColour(string id, string colour, UnityEngine.UI.Text text)
	{
		// Because the pattern has capture groups, the split keeps each marker as its own element.
		// Every other piece, except empty strings and runs of one or two spaces, is wrapped in a
		// color tag, so inserted values stay uncoloured. With colour "FF0", "Get 000 clams"
		// becomes "<color=#FF0>Get </color>{0}<color=#FF0> clams</color>".
		string[] substrings = System.Text.RegularExpressions.Regex.Split(Language.Get(id), "(000)|(111)|(222)");
		for (int i= 0; i < substrings.Length; i++)
		{
			
			if(substrings[i] == "000" || substrings[i] == "111" || substrings[i] == "222" || substrings[i] == " " || substrings[i] == string.Empty || substrings[i] == "  ")
			{
				continue;
			}
			else
			{
				substrings[i] = ("<color=#"+colour+">" + substrings[i] + "</color>");
			}
		}
		
		string lname = string.Concat(substrings);
		lname = lname.Replace ("000", "{0}");
		lname = lname.Replace ("111", "{1}");
		lname = lname.Replace ("222", "{2}");
		lname = lname.Replace ("\\", "\n");

		return lname;
	}
}
