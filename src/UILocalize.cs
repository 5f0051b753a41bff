/*
 * Replaces a Text's content with the localized string for key, and uses the text typed in the
 * editor as the key when none is set. It re-reads on enable, on start and on every language
 * change, and a missing key leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

// переводит текст на определнный идиом 
public class UILocalize : MonoBehaviour
{
	
	public string key = string.Empty;
	Text target;
	
	void OnEnable()
	{
		Localization.OnChangeLanguage += RefreshText;
		RefreshText();
	}

	void OnDisable()
	{
		Localization.OnChangeLanguage -= RefreshText;
	}
	
	void Awake()
	{
		if (target == null)
		{
			target = GetComponent<Text>();
		}
		
		// если ключа нету, то ключем является сам текст
		if (target != null && key == string.Empty)
		{
			// Awake runs before OnEnable, so the key is taken from the original text before the
			// first translation overwrites it.
			key = target.text;
		}
	}
	
	void Start()
	{
        RefreshText();		
	}
	
    void RefreshText()
    {
        if (target != null)
        {
            string str = string.Empty; 
            if(Localization.TryGetText(key, out str))
                target.text = str;
        }
    }
}
