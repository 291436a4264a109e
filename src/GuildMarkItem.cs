/*
 * Displays one selectable choice in a guild emblem editor: a pattern, outline or background
 * sprite, or a color swatch, chosen by InitUI's mark type and SetData's number. A click reports
 * the number through the callback unless the block overlay is active. A single check mark object
 * can be moved onto the selected item.
 */
using UnityEngine;

public class GuildMarkItem : MonoBehaviour
{
    /// <summary>
    /// Set only while callbackClicked runs, so the handler can reach the clicked item, for example
    /// to move the check mark onto it.
    /// </summary>
    public static GuildMarkItem current;

    public enum EMarkType
    {
        MARK = 0,
        LINE,
        BG,
        COLOR,
    }

    /// <summary>
    /// Sprite name patterns with the number padded to three digits, so number 7 gives the suffix
    /// 007.
    /// </summary>
    public static readonly string MarkName = "ui_ge_a_{0:D3}";
    public static readonly string LineName = "ui_ge_c_{0:D3}";
    public static readonly string BGName = "ui_ge_b_{0:D3}";

    /// <summary>
    /// Swatch tints indexed by the number of a COLOR item, so that number must be 0 to 9.
    /// </summary>
    public static readonly Color32[] MarkColorTable = new Color32[]
    {
        new Color32(255, 255, 255, 255),
        new Color32(221, 31, 31, 255),
        new Color32(204, 215, 217, 255),
        new Color32(132, 56, 212, 255),
        new Color32(19, 145, 234, 255),
        new Color32(66, 208, 16, 255),
        new Color32(255, 188, 69, 255),
        new Color32(231, 200, 143, 255),
        new Color32(255, 115, 31, 255),
        new Color32(47, 48, 51, 255),
    };

    IntDelegate callbackClicked;

    EMarkType MarkType;

    [HideInInspector]
    public int Number = 0;

    GameObject CheckMark;

    public UISprite markSprite;

    public GameObject block;

    public void InitUI(EMarkType InType, IntDelegate InCallbackClicked)
    {
        MarkType = InType;
        callbackClicked = InCallbackClicked;
    }

    public void SetData(int i, bool bBlock = false)
    {
        // Drops any check mark first, so a refreshed item does not keep a mark from its earlier
        // number.
        ClearCheckMark();        

        Number = i;

        Utility.Game.sharedSB.Length = 0;

        switch (MarkType)
        {
            case EMarkType.MARK: Utility.Game.sharedSB.AppendFormat(MarkName, i); break;
            case EMarkType.LINE: Utility.Game.sharedSB.AppendFormat(LineName, i); break;
            case EMarkType.BG: Utility.Game.sharedSB.AppendFormat(BGName, i); break;
            case EMarkType.COLOR: 
                // Every color item uses this one white sprite and differs only in tint.
                Utility.Game.sharedSB.Append("WhiteShadow_BG");
                markSprite.color = MarkColorTable[i];
                break;
            default: break;
        }

        markSprite.spriteName = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;        

        if (block != null)
            block.SetActive(bBlock);
    }

    /// <summary>
    /// Reparents the given object under this item at its origin. The caller can move one check mark
    /// between items; ClearCheckMark only hides it and forgets it.
    /// </summary>
    public void SetCheckMark(GameObject go)
    {
        go.SetActive(true);
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 0, 0);

        CheckMark = go;
    }

    public void ClearCheckMark()
    {
        if (CheckMark != null)
        {
            CheckMark.SetActive(false);
            CheckMark = null;
        }
    }

    void OnClick()
    {
        // A visible block overlay swallows the click, so locked choices never reach the callback.
        if (block != null && block.activeSelf)
            return;

        if (callbackClicked != null)
        {            
            current = this;
            callbackClicked(Number);
            current = null;
        }
    }
}
