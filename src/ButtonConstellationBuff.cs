/*
 * Shows a centered tooltip listing every party constellation buff in
 * NetDataManager.ConstellationBuffList. A header says whether a buff is active, and the selected
 * buff's line is tinted. Colors come from ButtonConstellation.FontColorKey as bracketed hex tags
 * closed by Utility.Game.endColor, and GetDisplayOption formats each option; both helpers reuse
 * the stringBuilder field. The two static methods load the FX_UI_SlotColor effect prefab and
 * instantiate it under a given parent.
 */
using UnityEngine;
using System.Text;

public class ButtonConstellationBuff : MonoBehaviour
{
    /// <summary>
    /// Eight colors in the same order as ButtonConstellation.FontColorKey; GetHexCode reads that
    /// table rather than this one.
    /// </summary>
    public static readonly Color[] BuffColorKey = new Color[]
    {
        new Color(20f/255, 223f/255, 163f/255),         //Hex2. 14DFA3
        new Color(185f/255, 140f/255, 40f/255),         //Hex2. B98C28
        new Color(255f/255, 44f/255, 9f/255),           //Hex2. FF2C09
        new Color(130f/255, 130f/255, 130f/255),        //Hex2. 828282
        new Color(253f/255, 61f/255, 255f/255),         //Hex2. FD3DFF

        new Color(18f/255, 140f/255, 205f/255),         //Hex2. 128CCD
        new Color(130f/255, 195f/255, 30f/255),         //Hex2. 82C31E
        new Color(255f/255, 118f/255, 26f/255),         //Hex2. FF761A
    };

    private static readonly string FXPrefab_StringKey = "FX_UI_SlotColor";

    StringBuilder stringBuilder = new StringBuilder();

    void OnClick()
    {
        // Clicks are ignored during the tutorial, when there are no buffs, and when the account's
        // buff info is not an AllyConstellationBuff.
        if (TutorialManager.isTutorial)
        {
            return;
        }

        if (NetDataManager.ConstellationBuffList.Count <= 0)
        {
            return;
        }

        AllyConstellationBuff allyBuff = Singleton<AccountInfo>.instance.ConstellationBuffInfo as AllyConstellationBuff;
        if (null == allyBuff)
        {
            return;
        }

        Utility.Game.sharedSB.Length = 0;
        eITEMOPTION iOptionType = eITEMOPTION.NONE;
        float fValue            = 0.0f;
        // The header uses the Scale color when a buff is selected and the Snake color when none
        // is.
        if(allyBuff.SelectedBuffInfo != null)
        {
            Utility.Game.sharedSB.Append(GetHexCode(ResCreature.eConstellation.Scale));
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.ConstellactionPartyBuffActive));
            Utility.Game.sharedSB.Append(Utility.Game.endColor);
        }
        else
        {
            Utility.Game.sharedSB.Append(GetHexCode(ResCreature.eConstellation.Snake));
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.ConstellactionPartyBuffDisable));
            Utility.Game.sharedSB.Append(Utility.Game.endColor);
        }

        Utility.Game.sharedSB.AppendLine();
        for(int i = 0; i < NetDataManager.ConstellationBuffList.Count; ++i)
        {
            // The line for the entry that equals the account's SelectedBuffInfo is wrapped in the
            // Scale color.
            bool bIsSelect = (allyBuff.SelectedBuffInfo == NetDataManager.ConstellationBuffList[i]);

            if(bIsSelect)
            {
                Utility.Game.sharedSB.Append(GetHexCode(ResCreature.eConstellation.Scale));
            }

            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SameConstellactionCount), NetDataManager.ConstellationBuffList[i].HeroCount);
            Utility.Game.sharedSB.Append(Utility.Game.stringSpace);

            // Each buff has four option slots, 0 to 3. NONE slots are skipped, and each shown
            // option is followed by two spaces.
            for (int j = 0; j < 4; j++)
            {
                iOptionType = NetDataManager.ConstellationBuffList[i].GetItemOptionType(j);
                fValue      = NetDataManager.ConstellationBuffList[i].GetItemOptionValue(j);
                if (eITEMOPTION.NONE != iOptionType)
                {
                    Utility.Game.sharedSB.Append(GetDisplayOption(iOptionType, fValue));
                    Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
                    Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
                }
            }
            if (bIsSelect)
            {
                Utility.Game.sharedSB.Append(Utility.Game.endColor);
            }

            Utility.Game.sharedSB.AppendLine();
        }

        Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.sharedSB.ToString(), 0, 4f, false);

        // Both builders are cleared once the tooltip text has been taken.
        Utility.Game.sharedSB.Length = 0;
        stringBuilder.Length = 0;
    }

    private string GetHexCode(ResCreature.eConstellation InConstellation)
    {
        // Color32 turns each channel into a byte, so an entry of (20, 223, 163)/255 yields the tag
        // "[14DFA3]".
        Color32 BuffColor = ButtonConstellation.FontColorKey[(int)InConstellation];

        stringBuilder.Length = 0;
        stringBuilder.Append("[");
        stringBuilder.Append(BuffColor.r.ToString("X2"));
        stringBuilder.Append(BuffColor.g.ToString("X2"));
        stringBuilder.Append(BuffColor.b.ToString("X2"));
        stringBuilder.Append("]");

        return stringBuilder.ToString();
    }

    private string GetDisplayOption(eITEMOPTION InOptionType, float InOptionValue)
    {
        stringBuilder.Length = 0;

        stringBuilder.Append(Localization.Get(InOptionType.ToString()));
        stringBuilder.Append(Utility.Game.stringSpace);
        stringBuilder.Append(Utility.MathEvaluator.str_plus);
        // Flat stats keep one decimal: 12.34 becomes RoundToInt(123.4) = 123, then 12.3. Every
        // other option prints as a percentage, so 0.125 shows as 12.5%.
        switch (InOptionType)
        {
            case eITEMOPTION.ATK:
            case eITEMOPTION.DEF:
            case eITEMOPTION.HP:
            case eITEMOPTION.CRITICAL:
            case eITEMOPTION.RESIST_CRITICAL:
                {
                    int iValue = Mathf.RoundToInt(InOptionValue*10);
                    stringBuilder.Append((iValue * 0.1f).ToString());
                }
                return stringBuilder.ToString();
            default:
                {
                    stringBuilder.Append(InOptionValue.ToString("0.0%"));
                }
                return stringBuilder.ToString();
        }
    }

    public static GameObject GetResLoad_FX_UI_SlotColor()
    {
        // Loads the effect prefab from the Effect asset bundle under FXPrefab_StringKey.
        return ResourceManager.LoadData<GameObject>(AssetBundleNames.Effect,
                                                    FXPrefab_StringKey,
                                                    ResourceManager.StringKeys.ext,
                                                    true);
    }

    public static GameObject GetPrefab_FX_UI_SlotColor(Transform parent, bool isActive = false)
    {
        GameObject obj = GameObject.Instantiate(GetResLoad_FX_UI_SlotColor(), Vector3.zero, Quaternion.identity) as GameObject;

        // Returns null when the instantiated object is not a GameObject.
        if (obj != null)
        {
            Transform traObj = obj.transform;

            // Setting parent this way keeps the world transform. The local position, rotation and
            // scale are therefore reset right after, so the effect sits at the parent's origin.
            traObj.parent = parent;
            traObj.localPosition = Vector3.zero;
            traObj.localRotation = Quaternion.identity;
            traObj.localScale = Vector3.one;

            obj.SetActive(isActive);

            return obj;
        }

        return null;
    }
}
