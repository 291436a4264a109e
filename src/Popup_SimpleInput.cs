/*
 * Sets up a single text-input popup with keyboard type, validation, length limit, title and
 * placeholder, then hands the typed value to the caller's callback on confirm.
 */
using UnityEngine;

public class Popup_SimpleInput : Singleton_AssetUI<Popup_SimpleInput>
{
    [HideInInspector] public StringDelegate deleInput = null;
    public UIInput input;
    public UILabel LbTitle;

    public void OpenPopup(UIInput.KeyboardType keyType = UIInput.KeyboardType.Default, UIInput.Validation validation = UIInput.Validation.None, int charLimit = 10, StringDelegate callback = null, string strTitle = null, string defaultText = null)
    {
        deleInput = callback;
        input.keyboardType = keyType;
        input.validation = validation;
        input.characterLimit = charLimit;
        // A null or empty title or placeholder falls back to the localized default text.
        if( string.IsNullOrEmpty(strTitle) )
        {
            LbTitle.text = Localization.Get(LocKeys.InputDef);
        }
        else
        {
            LbTitle.text = strTitle;
        }
        if(string.IsNullOrEmpty(defaultText))
        {
            input.defaultText = Localization.Get(LocKeys.ChatInputDef);
        }
        else
        {
            input.defaultText = defaultText;
        }

        OpenWindow();
    }
	
	public void OnClick_Confirm()
	{
            // The value is passed to the callback before closing; ClosePopup closes without
            // calling back.
            if (deleInput != null) deleInput(input.value);
            CloseWindow(true);
	}
	
	public void ClosePopup()
	{
		CloseWindow();
	}
}
