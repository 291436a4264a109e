using UnityEngine;

/// <summary>
/// Spends a hero's skill points on one skill: the player picks how many levels (up to the points
/// held and the max level) and the skill enchant request is sent for the skill's slot.
/// </summary>
public class Popup_HeroSkillUp : Singleton_AssetUI<Popup_HeroSkillUp>
{
	public static bool IsOpen { get { return IsInstantiate() && s_Instance.cachedGameObject.activeSelf; } }

	public UISprite SpSkillIcon;
	public UILabel LbSkillName;
	public UILabel LbLevel;
	public UILabel LbUsePoint;
	public UIButton BtSkillUp;

	long heroUid;
	int skillSlot;
	UIHeroMngState_Skill.SSkillInfos skill;
	IntDelegate skillUpDele;
	int upCount;

	public void OpenPopup(long InHeroUid, int InSkillSlot, int InEnchantLevel, UIHeroMngState_Skill.SSkillInfos InSkill, IntDelegate InSkillUpDele)
	{
		heroUid = InHeroUid;
		skillSlot = InSkillSlot;
		skill = InSkill;
		skillUpDele = InSkillUpDele;
		SpSkillIcon.spriteName = skill.rs.IconName;
		LbSkillName.text = Utility.Game.GetEnchantSkillNameFormatString(skill.rs, InEnchantLevel);
		upCount = MaxCount > 0 ? 1 : 0;
		UpdateCount();
		OpenWindow();
	}

	// A uid of 0 marks a skill that cannot be raised.
	int MaxCount
	{
		get
		{
			HeroInfo hInfo;
			if (heroUid == 0 || !Singleton<AccountInfo>.instance.Heroes.TryGetValue(heroUid, out hInfo))
				return 0;
			return Mathf.Max(0, Mathf.Min(hInfo.skillPoint, Utility.Game.HeroSkillMaxLevel - skill.Level));
		}
	}

	void UpdateCount()
	{
		LbLevel.text = string.Format("Lv.{0} > Lv.{1}", skill.Level, skill.Level + upCount);
		LbUsePoint.text = upCount.ToString();
		BtSkillUp.isEnabled = upCount > 0;
	}

	public void OnClickPlus() { upCount = Mathf.Min(upCount + 1, MaxCount); UpdateCount(); }
	public void OnClickMinus() { upCount = Mathf.Max(upCount - 1, MaxCount > 0 ? 1 : 0); UpdateCount(); }
	public void OnClickMax() { upCount = MaxCount; UpdateCount(); }

	public void OnClickSkillUp()
	{
		if (upCount <= 0) return;
		NetWork_HeroSkillEnchant packet = (NetWork_HeroSkillEnchant)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_SKILL_ENCHANT, NetAck_SkillUp);
		packet.Send(heroUid, skillSlot, upCount);
	}

	void NetAck_SkillUp(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		IntDelegate dele = skillUpDele;
		int count = upCount;
		CloseWindow(true);
		if (dele != null) dele(count);
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
