using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Text filled from the strings table: LocM's placeholders (000, 111, 222) take the arguments in
/// order. The key and arguments are kept, so the text is filled again when the language changes;
/// raw text is left as it is.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizationLabel_Format : MonoBehaviour
{
    string _key;
    string[] _args;

    public RectTransform rect
    {
        get { return (RectTransform)transform; }
    }

    void OnEnable()
    {
        LocM.onChangedLanguage += Refill;
    }

    void OnDisable()
    {
        LocM.onChangedLanguage -= Refill;
    }

    public void PopulateText(string key, params string[] args)
    {
        _key = key;
        _args = args;
        Refill();
    }

    public void PopulateRawText(string text)
    {
        _key = null;
        GetComponent<Text>().text = text;
    }

    /// <summary>
    /// A label can be filled in an Awake that runs before LocM's, so LocM is found if not yet set.
    /// </summary>
    void Refill()
    {
        if (_key == null)
        {
            return;
        }
        LocM loc = LocM.inst != null ? LocM.inst : FindObjectOfType<LocM>();
        string text = loc.GetLocalizedStringRaw(_key);
        GetComponent<Text>().text = _args.Length > 0 ? string.Format(text, _args) : text;
    }
}
