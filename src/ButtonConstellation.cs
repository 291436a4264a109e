/*
 * Shows a constellation icon on its sprite and, when clicked, a tooltip with that constellation's
 * localized name and description. The static helpers build localization keys and sprite names by
 * formatting the enum name into fixed patterns through Utility.Game.sharedSB. Each helper clears
 * the builder first and returns a new string, so callers can keep the result after the builder is
 * reused.
 */
using UnityEngine;

public class ButtonConstellation : MonoBehaviour
{
    public static class EType { public const ResCreature.eConstellation None = ResCreature.eConstellation.None; }
    /// <summary>
    /// Eight text colors, indexed by casting an eConstellation to int;
    /// ButtonConstellationBuff.GetHexCode reads them that way.
    /// </summary>
    public static readonly Color[] FontColorKey = new Color[]
    {
        new Color(20f/255, 223f/255, 163f/255),     //Hex2. 14DFA3
        new Color(255f/255, 197f/255, 71f/255),     //Hex2. FFC547
        new Color(255f/255, 44f/255, 9f/255),       //Hex2. FF2C09
        new Color(154f/255, 154f/255, 154f/255),    //Hex2. 9A9A9A
        new Color(253f/255, 61f/255, 255f/255),     //Hex2. FD3DFF
                                                    
        new Color(9f/255, 171f/255, 255f/255),      //Hex2. 09ABFF
        new Color(166f/255, 243f/255, 45f/255),     //Hex2. A6F32D
        new Color(255f/255, 118f/255, 26f/255),     //Hex2. FF761A
    };

    /// <summary>
    /// With eConstellation.Scale, these patterns give Star_Scale, StarDesc_Scale and
    /// Icon_Star_Scale.
    /// </summary>
    public static readonly string KeyConstTitle = "Star_{0}";
    public static readonly string KeyConstDesc = "StarDesc_{0}";
    public static readonly string KeyIconName = "Icon_Star_{0}";
    public static readonly string KeyIconLargeName = "Icon_Large_Star_{0:D2}";

    public ResCreature.eConstellation Constellation;

    #region UnityEngine.MonoBehaviour Field

    protected GameObject mGo;

    #endregion
    #region UnityEngine.MonoBehaviour Property

    [HideInInspector]
    public new GameObject cachedGameObject
    {
        get
        {
            if (mGo == null)
            {
                mGo = gameObject;
            }

            return mGo;
        }
    }

    #endregion

    /// <summary>
    /// The large icon is used only when bShowLargeIcon is true. The shared builder is cleared
    /// afterwards because the name helpers leave their text in it.
    /// </summary>
    public void SetData(ResCreature.eConstellation Const, bool bShowLargeIcon = false)
    {
        Constellation = Const;
        GetComponent<UISprite>().spriteName = bShowLargeIcon ? GetLargeIconName(Constellation) : GetIconName(Constellation);
        Utility.Game.sharedSB.Length = 0;
    }

    private void OnClick()
    {
        // Constellation is public, so it may come from SetData or from the Inspector; while it is
        // None, clicks show nothing.
        if (Constellation == ResCreature.eConstellation.None)
        {
            return;
        }

        string szTitle = Localization.Get(GetNameKey(Constellation));
        Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(szTitle, Localization.Get(GetDescKey(Constellation)), 0, 4f);
        Utility.Game.sharedSB.Length = 0;
    }

    public static string GetNameKey(ResCreature.eConstellation Constellation)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(KeyConstTitle, Constellation.ToString());
        return Utility.Game.sharedSB.ToString();
    }

    public static string GetDescKey(ResCreature.eConstellation Constellation)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(KeyConstDesc, Constellation.ToString());
        return Utility.Game.sharedSB.ToString();
    }

    public static string GetIconName(ResCreature.eConstellation Constellation)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(KeyIconName, Constellation.ToString());
        return Utility.Game.sharedSB.ToString();
    }

    public static string GetLargeIconName(ResCreature.eConstellation Constellation)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(KeyIconLargeName, Constellation.ToString());
        return Utility.Game.sharedSB.ToString();
    }
}
