/*
 * Base for one row of the config screen. It holds a label, localized using the config type's enum
 * name as the key, and a string value that defaults to "1". ApplyValue writes that value to
 * ConfigManager. OnDisable calls ApplyValue, so subclasses change what is saved by overriding
 * value.
 */
using UnityEngine;

public class UIConfig_Item : MonoBehaviour
{
    public static string string_one = "1";
    public static string string_zero = "0";

    public virtual string value
    {
        get
        {
            return string_one;
        }
    }
    public UILabel LB_Name;
    public ConfigType configType = ConfigType.CT_Max;

    protected virtual void OnEnable()
    {
        if (LB_Name != null)
        {
            LB_Name.text = Localization.Get(configType.ToString());
        }
    }

    public virtual void ApplyValue()
    {
        ConfigManager.instance.SetValue(configType, value);
    }

    protected virtual void OnDisable()
    {
        // 설정이 끝나면 config 에 저장한다.
        ApplyValue();
    }
}
