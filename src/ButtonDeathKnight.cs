/*
 * Shows a Death Knight icon on a hero slot and a tooltip about it when clicked. While the Death
 * Knight content is locked, either overload hides the whole object, and neither overload makes it
 * active again. SetData(HeroInfo) picks the active or grey sprite from the hero's level and
 * remembers that level for OnClick. SetData(int) only shows or hides the icon.
 */
using UnityEngine;

/// <summary>
/// 죽음의 기사 버튼
/// </summary>
public class ButtonDeathKnight : MonoBehaviour
{
    [SerializeField] private UISprite SpIcon;

    /// <summary>
    /// Positive only after SetData(HeroInfo) sees a hero with a Death Knight level above zero;
    /// OnClick picks its message from this value.
    /// </summary>
    int                 iCurDeathKnightLevel = 0;

    private static readonly string DK_ICON_ACTIVE = "DK_DDicon";
    private static readonly string DK_ICON_DISABLE = "DK_DDicon_G";

    public void SetData(HeroInfo InInfo)
    {
        if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.DEATHKNIGHT))
        {
            gameObject.SetActive(false);
            return;
        }

        // 캐릭별 초기화
        iCurDeathKnightLevel = 0;

        // A null InInfo leaves pCreature null, so the icon is hidden below.
        ResCreature pCreature = null != InInfo ? Singleton<ResourceManager>.instance.GetResCreature(InInfo.heroIndex) : null;

        // 죽음의 기사라면
        if (null != pCreature && null != Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(pCreature.GroupID))
        {
            // 소지자라면
            if (null != InInfo && 0 < InInfo.DeathKnightLevel)
            {
                // A positive level is kept for the tooltip and selects the active icon; otherwise
                // the grey icon is shown.
                iCurDeathKnightLevel = InInfo.DeathKnightLevel;
                SpIcon.spriteName = DK_ICON_ACTIVE;
            }
            // 비소지자라면
            else
            {
                SpIcon.spriteName = DK_ICON_DISABLE;
            }

            if (false == SpIcon.cachedGameObject.activeSelf)
            {
                SpIcon.cachedGameObject.SetActive(true);
            }
        }
        // 죽음의 기사가 아니라면
        else
        {
            if (true == SpIcon.cachedGameObject.activeSelf)
            {
                SpIcon.cachedGameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Checks only the group index. iCurDeathKnightLevel and the sprite name keep whatever an
    /// earlier SetData(HeroInfo) set.
    /// </summary>
    public void SetData(int InGroupIndex)
    {
        if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.DEATHKNIGHT))
        {
            gameObject.SetActive(false);
            return;
        }

        // 죽음의 기사라면
        if (null != Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(InGroupIndex))
        {
            if (false == SpIcon.cachedGameObject.activeSelf)
            {
                SpIcon.cachedGameObject.SetActive(true);
            }
        }
        // 죽음의 기사가 아니라면
        else
        {
            if (true == SpIcon.cachedGameObject.activeSelf)
            {
                SpIcon.cachedGameObject.SetActive(false);
            }
        }
    }

    void OnClick()
    {
        if (0 < iCurDeathKnightLevel)
        {
            Utility.Game.sharedSB.Length = 0;
            // The message receives the stored level minus one, so level 3 is shown as 2.
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.DK_DeathKnightHero), iCurDeathKnightLevel - 1);
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice),
                                                       Utility.Game.sharedSB.ToString(), 
                                                       0, 
                                                       2f);
            Utility.Game.sharedSB.Length = 0;
        }
        else
        {
            // With no stored level, the tooltip shows the material hero text instead.
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.LOC_Notice),
                                                       Localization.Get(LocKeys.DK_MaterialHero),
                                                       0,
                                                       2f);
        }
    }
}
