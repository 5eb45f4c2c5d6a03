/*
 * Toggles the game language between English and the system language with one button. The button's
 * label names the language it would switch to, and the button is enabled only when the system
 * language is not English.
 */
using UnityEngine;

public class LangPopup : MonoBehaviour {
	
	public GameObject Button;
	public TextMesh textButton;
	
	private PopupButton PB;

    private void OnEnable()
    {
		PB = Button.GetComponent<PopupButton>();
		PB.SetButtonActiveInstant(ButtonEnable());
		textButton.text = langText();
	}

    public void Switch()
    {
		string idlang = "en";
		if (StringManager.currentLangId.Equals("en")){idlang=StringManager.SystemLang;}
		StringManager.SwitchTo(idlang);
		textButton.text = langText();
    }
	
	public string langText()
	{
		string a = "en";
		if (StringManager.currentLangId.Equals("en")){
			a = Application.systemLanguage.ToString();
		} else {
			a = SystemLanguage.English.ToString();
		}
		return a;
	}
	
	public bool ButtonEnable()
	{
        return !StringManager.SystemLang.Equals("en");
	}
}
