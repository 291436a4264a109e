/*
 * Keeps the game's settings as strings keyed by ConfigType in two maps: configs holds the values
 * in effect and wantedConfigs the values the player has chosen. The constructor fills both from
 * PlayerPrefs under each enum name, or from GetAutoValue when no key is stored. SetValue records a
 * wanted value and, for types other than graphic quality and resolution, applies it at once. Save
 * writes every wanted value to PlayerPrefs, syncs the immediate types and sends a change-option
 * request when a push setting changed. For graphic quality and resolution, configs keeps the
 * loaded value, so IsNeedRestart reports the difference until the next launch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ConfigManager
{
    static ConfigManager Instance = null;
	public static ConfigManager instance
	{
		get {
            if( Instance == null )
            {
                Instance = new ConfigManager();
            }

			return Instance; 
		}
	}

    private Dictionary<ConfigType, string> configs = new Dictionary<ConfigType, string>();
    private Dictionary<ConfigType, string> wantedConfigs = new Dictionary<ConfigType, string>();

    public ConfigManager()
    {
        configs.Clear();
		wantedConfigs.Clear();
		
        // Walks every ordinal below MAX, which relies on ConfigType values running contiguously
        // from zero.
        for (int i = 0; i < (int)ConfigType.MAX; i++)
        {
            ConfigType type = (ConfigType)i;
            
            string strKey = type.ToString();

            if (PlayerPrefs.HasKey(strKey))
            {
                string strValue = PlayerPrefs.GetString(strKey);
                configs.Add(type, strValue);
                wantedConfigs.Add(type, strValue);
            }
            else
            {
                string strValue = GetAutoValue(type);
                configs.Add(type, strValue);
                wantedConfigs.Add(type, strValue);
            }
        }
    }


    /// <summary>
    /// Indexed by ConfigType ordinal. It needs an entry for every value below MAX, or GetAutoValue
    /// throws IndexOutOfRangeException.
    /// </summary>
    static string[] DefaultValues = { 
                               "1", "1", "2", "0.3", "0.5", "1",    //   resoultion -> UI
                               "0", "1", "1", "1",  
                               "0", "0.7", "0", "1", "1",           //   water -> bloom
                               "0", "1", "1", "1", "1"              // battle damage
                            };


    string GetAutoValue(ConfigType InType)
    {
        int index = (int)InType;
        string returnValue = DefaultValues[index];
        
        // graphic
        if (InType == ConfigType.CT_GraphicQuality)
        {
            if (!MRT.isSupportedMRT)
            {
                returnValue = "1";
            }
            else
            {
                // Uses the long and short screen edges, so orientation does not matter. A ratio of
                // 1.5 or less sets bIsFhd: 2048x1536 gives 1.33 and its 2048 edge exceeds 2000, so
                // "2". 2436x1125 gives 2.17 and 2436 exceeds 1200, so also "2". On Android only
                // the long edge counts (over 2500). Other platforms keep "1".
                int cx = Mathf.Max(Screen.width, Screen.height);
                int cy = Mathf.Min(Screen.width, Screen.height);

                float fRate = (float)cx / (float)cy;

                bool bIsFhd = (fRate > 1.5f) ? false : true;

                returnValue = "1";
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (bIsFhd)
                    {
                        if (cx > 2000)
                        {
                            returnValue = "2";
                        }
                    }
                    else if (cx > 1200)
                    {
                        returnValue = "2";
                    }
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    if (cx > 2500)
                    {
                        returnValue = "2";
                    }
                }
            }
        }
        
        return returnValue;
    }
    public bool IsNeedRestart()
    {
        for (int i = 0; i < (int)ConfigType.MAX; i++)
        {
            ConfigType type = (ConfigType)i;
            if (IsApplyImmediate(type))
            {
                continue;
            }

            // Only graphic quality and resolution reach this comparison, since every other type is
            // skipped above.
            if (!string.Equals(wantedConfigs[type], configs[type]))
            {
                return true;
            }
        }

        return false;
    }
    

    public int GetWantedInt(ConfigType InType)
    {
        int returnValue = 0;
        // A value that does not parse as an integer gives 0.
        if (int.TryParse(wantedConfigs[InType], out returnValue))
        {
            return returnValue;
        }

        return 0;
    }
    public float GetWantedFloat(ConfigType InType)
    {
        float returnValue = 0.0f;
        if (float.TryParse(wantedConfigs[InType], out returnValue))
        {
            return returnValue;
        }

        return 0.0f;
    }
    public bool GetWantedBool(ConfigType InType)
    {
        // Only a value parsing to exactly 1 counts as true; "2" or "true" give false.
        if (GetWantedInt(InType) == 1)
        {
            return true;
        }

        return false;
    }

    public string GetValue(ConfigType InType)
    {
        return configs[InType];
    }

    public string GetWantedValue(ConfigType InType)
    {
        return wantedConfigs[InType];
    }

    bool IsApplyImmediate(ConfigType InType)
    {
        if (InType == ConfigType.CT_GraphicQuality || InType == ConfigType.CT_Resolution)
        {
            return false;
        }

        return true;
    }
    
    public int GetFrameRate()
    {
        string strValue = GetValue(ConfigType.CT_FrameRate);
        // A parsed 2 gives 45, a 1 gives 30, and any other number (including 0) gives 15. Text
        // that does not parse gives 30.
        int iValue = 30;

        if (int.TryParse(strValue, out iValue))
        {
            if (iValue == 2)
            {
                return 45;
            }
            else if (iValue == 1)
            {
                return 30;
            }
            else
            {
                return 15;
            }
        }

        return 30;
    }

    public void SetValue(ConfigType InType, string strValue)
    {
        wantedConfigs[InType] = strValue;

		// Graphic quality and resolution stop here: only wantedConfigs changes, and configs keeps
		// its value until the next launch.
		if (!IsApplyImmediate(InType))
        {
            return;
        }


		int Value = 0;
        int.TryParse(strValue, out Value);

        // A failed parse leaves 0, so a non-numeric volume sets the speaker to 0.
        float value = 0.0f;
        float.TryParse(strValue, out value);

        switch (InType)
        {
            case ConfigType.CT_FrameRate:
                configs[InType] = strValue;
                Application.targetFrameRate = GetFrameRate();
                break;
            case ConfigType.CT_BGMVolume:
                MusicManager.instance.speakerVolume = value;
                configs[InType] = strValue;
                break;
            case ConfigType.CT_EffectSoundVolume:
                SoundManager.instance.speakerVolume = value;
                configs[InType] = strValue;
                break;
			case ConfigType.CT_VoiceVolume:
                // configs is not written here. Save copies it later because this type counts as
                // immediate.
                SoundManager.instance.voiceVolume = value;
                break;
            // Leaving configs untouched lets Save detect the change by comparing configs with
            // wantedConfigs.
            case ConfigType.CT_Push_Boss:
            case ConfigType.CT_GuildBoardNoti:
                break;
			default:
                configs[InType] = strValue;
				break;
        }
    }
    public void Save()
    {
        bool bChaned = false;
        for (int i = 0; i < (int)ConfigType.MAX; i++)
        {
            ConfigType type = (ConfigType)i;

            string strKey = type.ToString();

            PlayerPrefs.SetString(strKey, wantedConfigs[type]);

            if (type == ConfigType.CT_Push_Boss || type == ConfigType.CT_GuildBoardNoti)
            {
                // This comparison must run before the copy further down the loop, or configs would
                // already equal wantedConfigs and no request would be sent.
                if (configs[type] != wantedConfigs[type])
                {
                    bChaned = true;
                }
            }

            if (IsApplyImmediate(type))
            {
                configs[type] = wantedConfigs[type];
            }
        }

        if (bChaned)
        {
            NetWork_ChangeOption req = (NetWork_ChangeOption)NetWorkObject.instance.GetPacket(
                PacketCode.COMM_PROTOCOL_CHANGE_OPTION, null, 0.0f);
            if (req != null)
            {
                // Sends both notification settings together, whichever one changed.
                req.Send(GetWantedInt(ConfigType.CT_Push_Boss), GetWantedInt(ConfigType.CT_GuildBoardNoti));
            }
        }
    }
}
