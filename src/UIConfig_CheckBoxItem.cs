/*
 * On/off setting shown as two toggles. On enable it turns on the toggle that matches the stored
 * config value. Its value reports "1" when toggle_On is on, "0" when it is off, and "1" if
 * toggle_On is missing. The base class saves that value on disable.
 */
using UnityEngine;

public class UIConfig_CheckBoxItem : UIConfig_Item
{
    public UIToggle toggle_On;
    public UIToggle toggle_Off;

    public override string value
    {
        get
        {
            if (toggle_On != null)
            {
                return toggle_On.value ? string_one : string_zero;
            }
            else
            {
                return string_one;
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // int.Parse throws if the stored value is not an integer. Only exactly 1 counts as on.
        bool isCheck = int.Parse( ConfigManager.instance.GetWantedValue(configType) ) == 1 ? true : false ;

        if (toggle_On != null && isCheck == true)
        {
            toggle_On.value = true;
        }

        if (toggle_Off != null && isCheck == false)
        {
            toggle_Off.value = true;
        }
    }

}
