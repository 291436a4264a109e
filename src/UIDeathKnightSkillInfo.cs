/*
 * Shows one skill before and after its death knight replacement in two UISkillDisplayItem slots.
 * OpenUI derives the original skill and its levels from ResourceManager and the hero, fills both
 * slots and then shows the window. CloseUI only hides it.
 */
using UnityEngine;


public class UIDeathKnightSkillInfo : MonoBehaviour
{
    protected GameObject            mGo;
    [HideInInspector]
    public new GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

	[SerializeField]
	private UISkillDisplayItem		uiOriSkillItem;
	[SerializeField]
	private UISkillDisplayItem		uiDKSkillItem;

	public void OpenUI(HeroInfo InInfo, int InDeathKnightLevel, ResCreature InCharInfo, int InPrevSkillIndex, int InReplaceSkillIndex)
    {
		// The skill type is read from the incoming index before that parameter is overwritten
		// below, and both slots use it.
		Skill.ESkillType type = InCharInfo.GetSkillType(InPrevSkillIndex);
		int iSkillLevel = 1;
		// The original skill is looked up from the replacement index at the requested level. With
		// a hero, the left slot then shows what that skill becomes at the hero's own death knight
		// level.
		int OriSkillIndex = Singleton<ResourceManager>.instance.GetDeathKnightOriSkill(InCharInfo.GroupID, InDeathKnightLevel, InReplaceSkillIndex);
		if (InInfo != null)
		{
			// The skill level is clamped to at least 1, so a hero without that skill still shows
			// level 1.
			iSkillLevel = Mathf.Max(1, InInfo.GetSkillLevel(OriSkillIndex));
			InPrevSkillIndex = UnitStat.GetUnitDeathKnightSkillIndex(InCharInfo, OriSkillIndex, InInfo.DeathKnightLevel);
		}
		else
		{
			InPrevSkillIndex = OriSkillIndex;
		}
		
		// An owned death knight shows its real grade and current enchant level on the left.
		// Otherwise the left slot uses grade 6 and enchant level 0. The right slot always uses
		// grade 6 and the enchant level at the requested level.
		if (InInfo != null && InInfo.DeathKnightLevel > 0)
		{
			int iOriEnchantSkillLevel = Singleton<ResourceManager>.instance.GetDeathKnightEnchantSkillLevel(InCharInfo.GroupID, InInfo.DeathKnightLevel, InPrevSkillIndex);
			uiOriSkillItem.SetData(InCharInfo.Index, InInfo.grade, InPrevSkillIndex, type, iSkillLevel, iOriEnchantSkillLevel, InInfo);

	        int iDKEnchantSkillLevel = Singleton<ResourceManager>.instance.GetDeathKnightEnchantSkillLevel(InCharInfo.GroupID, InDeathKnightLevel, InReplaceSkillIndex);
			uiDKSkillItem.SetData(InCharInfo.Index, 6, InReplaceSkillIndex, type, iSkillLevel, iDKEnchantSkillLevel, InInfo);
		}
		else
		{
			int iDKEnchantSkillLevel = 0;
			uiOriSkillItem.SetData(InCharInfo.Index, 6, InPrevSkillIndex, type, iSkillLevel, iDKEnchantSkillLevel, InInfo);

			iDKEnchantSkillLevel = Singleton<ResourceManager>.instance.GetDeathKnightEnchantSkillLevel(InCharInfo.GroupID, InDeathKnightLevel, InReplaceSkillIndex);
	    	uiDKSkillItem.SetData(InCharInfo.Index, 6, InReplaceSkillIndex, type, iSkillLevel, iDKEnchantSkillLevel, InInfo);
		}

        ShowWindow(true);
    }

 	public bool IsOpenedUI()
    {
        bool bOpenState = true;
        return (cachedGameObject.activeSelf == bOpenState);
    }

    public void CloseUI()
    {
        ShowWindow(false);
    }

    private void ShowWindow(bool bVisible)
    {
        // The object is toggled only when its state differs, so repeated calls change nothing.
        if (cachedGameObject.activeSelf != bVisible)
            cachedGameObject.SetActive(bVisible);
    }

    public void OnClickClose()
    {
        CloseUI();
    }
}
