using UnityEngine;

/// <summary>
/// One skill card in the hero buy popup's skill grid.
/// </summary>
public class UISimpleSkillItem : MonoBehaviour
{
	public UISkillDisplayItem uiSkill;
	public UILabel LbSlot;

	public static GameObject CreateGameObject(Transform parent)
	{
		return NGUITools.AddChild(parent.gameObject, ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng, typeof(UISimpleSkillItem).Name));
	}

	int heroIndex, heroGrade, skillIndex, level;
	Skill.ESkillType type;

	/// <summary>normalCount: the slot among the hero or normal skills; count: the skills shown.</summary>
	public void SetData(int InHeroIndex, int InHeroGrade, int deathKnightLevel, int InSkillIndex, Skill.ESkillType InType, int InLevel, int normalCount, int count)
	{
		heroIndex = InHeroIndex;
		heroGrade = InHeroGrade;
		skillIndex = InSkillIndex;
		type = InType;
		level = InLevel;
		LbSlot.text = (type == Skill.ESkillType.Normal || type == Skill.ESkillType.Hero) ? (normalCount + 1).ToString() : string.Empty;
	}

	public void RefreshSkillDesc()
	{
		uiSkill.SetData(heroIndex, heroGrade, skillIndex, type, level, 0);
	}
}
