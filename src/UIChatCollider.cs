/*
 * Places a 2D click collider over one highlighted span of a chat line and carries data about what
 * that span refers to. SetCollider measures the span and the text before it with NGUI's text
 * printer to set the collider's center and size. SetLine shifts it by whole line heights, and
 * Clear hides it.
 */
using UnityEngine;
using System;

public class ChatColliderData
{
    public enum eType
    {
        NONE = 0,
        NICKNAME,
        HERO,
        ITEM,
        GUILD,
        DEATHKNIGHT,
    }

    // Use
    public eType type;
    public string text;

    // param
    public long param_1;
    public int param_2;
    public int param_3;

    /// <summary>
    /// Resets every base field; the item subclass extends this with its own fields.
    /// </summary>
    public virtual void Clear()
    {
        type = eType.NONE;
        text = string.Empty;

        param_1 = 0;
        param_2 = 0;
        param_3 = 0;
    }
}
public class ChatColliderData_Item : ChatColliderData
{
    // param
    public int enchant;
    public int mainOp;
    public int bonusOption01;
    public float bonusValue01;
    public int bonusOption02;
    public float bonusValue02;
    public int bonusOption03;
    public float bonusValue03;
    public int bonusOption04;
    public float bonusValue04;
    public float spellValue;

    public override void Clear()
    {
        base.Clear();

        enchant = 0;
        mainOp = 0;
        bonusOption01 = 0;
        bonusValue01 = 0;
        bonusOption02 = 0;
        bonusValue02 = 0;
        bonusOption03 = 0;
        bonusValue03 = 0;
        bonusOption04 = 0;
        bonusValue04 = 0;
    }
}

public class UIChatCollider : MonoBehaviour
{
    public static readonly string prefab_UIChatCollider = "UIChatCollider";

    private GameObject cachedGameObject;
    void Awake() { cachedGameObject = gameObject; }

    [HideInInspector] public ChatColliderData data;

    public BoxCollider2D collider;
    Vector2 vStartOffset;

    public bool bShout = false;

    public void SetCollider(UIFont font, string Text, float lineHeight, ChatColliderData InData, bool isShout = false)
    {
        cachedGameObject.SetActive(true);

        data = InData;
        bShout = isShout;

        // These are static NGUIText settings, so they stay set for later measurements elsewhere.
        NGUIText.bitmapFont = font;
        NGUIText.encoding = true;
        Vector2 vSize = NGUIText.CalculatePrintedSize(data.text);

        // The ordinal search finds only the first occurrence; if the span appears more than once,
        // the collider covers the first one.
        int iColliderStartIndex = Text.IndexOf(data.text, StringComparison.Ordinal);


        //데이터 에러
        if (iColliderStartIndex < 0)
        {
            Clear();
            return;
        }

        Vector2 vOffeetSize = Vector2.zero;
        if( iColliderStartIndex > 0)
        {
            vOffeetSize = NGUIText.CalculatePrintedSize(Text.Substring(0, iColliderStartIndex));
        }

        // The center x is the prefix width plus half the span width; e.g. a prefix of 40, a span
        // of 60 and a line height of 20 give offset (70, 10) and size (65, 20).
        vStartOffset = new Vector2(vOffeetSize.x + vSize.x / 2f, lineHeight / 2f);
        Vector2 vSet = new Vector2(vSize.x + 5f, lineHeight);
        collider.offset = vStartOffset;
        collider.size = vSet;
    }

    public void SetLine(int iLine, float lineHeight)
    {
        collider.enabled = (iLine >= 0);

        Vector2 vOffset = vStartOffset;
        for(int i=0; i<iLine; ++i)
        {
            vOffset.y += lineHeight;
        }
        collider.offset = vOffset;
    }

    public void Clear()
    {
        data = null;
        cachedGameObject.SetActive(false);
    }

    public static UnityEngine.Object GetPrefab_UIChatCollider()
    {
        return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UICommon, prefab_UIChatCollider, ResourceManager.StringKeys.ext);
    }
}
