using UnityEngine;

/// <summary>
/// The player's side of a battle (added by GameController): the selected unit, the battle speed
/// and auto-summon switches, and which skill slots run on auto (AutoSkillFlag, kept in PlayerPrefs).
/// </summary>
public class PlayerController : MonoBehaviour
{
	public enum eAutoSkill
	{
		SLOT_1 = 1 << 0, SLOT_2 = 1 << 1, SLOT_3 = 1 << 2, SLOT_4 = 1 << 3, SLOT_5 = 1 << 4,
		SLOT_6 = 1 << 5, SLOT_7 = 1 << 6, SLOT_8 = 1 << 7, SLOT_9 = 1 << 8, SLOT_10 = 1 << 9,
		GUILDRAID_MEMBER = 1 << 10, GUILDRAID_MEMBER_SUMMON = 1 << 11,
	}

	public static readonly string strFire1 = "Fire1";
	static readonly string PrefKey_AutoSkill = "PlayerController_AutoSkillFlag";
	static readonly string PrefKey_BattleSpeed = "PlayerController_BattleSpeed";

	public static PlayerController pc;
	public static Unit SelectedUnit;

	public bool GuildWarAutoSummon;
	public int AutoSkillFlag;

	public bool battleSpeed
	{
		get { return PlayerPrefs.GetInt(PrefKey_BattleSpeed, 0) != 0; }
		set { PlayerPrefs.SetInt(PrefKey_BattleSpeed, value ? 1 : 0); }
	}

	void Awake()
	{
		pc = this;
		SelectedUnit = null;
		AutoSkillFlag = PlayerPrefs.GetInt(PrefKey_AutoSkill, 0);
	}

	void OnDestroy()
	{
		if (pc == this) pc = null;
	}

	public static bool CheckAutoSkillFlag(int flag, eAutoSkill skill)
	{
		return (flag & (int)skill) != 0;
	}

	public bool IsAutoSkill(int slot)
	{
		return slot >= 0 && slot < 10 && CheckAutoSkillFlag(AutoSkillFlag, (eAutoSkill)(1 << slot));
	}

	public void SetAutoSkill(eAutoSkill skill, bool bAuto)
	{
		AutoSkillFlag = bAuto ? AutoSkillFlag | (int)skill : AutoSkillFlag & ~(int)skill;
		PlayerPrefs.SetInt(PrefKey_AutoSkill, AutoSkillFlag);
	}

	/// <summary>Selects a living unit of the player's team (or clears the selection with null).</summary>
	public void SetSelectUnit(Unit ut, bool bForce)
	{
		if (ut != null && (ut.GetTeamIndex() != 0 || (ut.isDied && !bForce))) return;
		SelectedUnit = ut;
	}

	/// <summary>Where the ray meets the ground (y = 0); false when it runs away from it.</summary>
	public bool GetPickPoint(ref Ray ray, out Vector3 vPoint)
	{
		Plane ground = new Plane(Vector3.up, Vector3.zero);
		float enter;
		if (ground.Raycast(ray, out enter))
		{
			vPoint = ray.GetPoint(enter);
			return true;
		}
		vPoint = Vector3.zero;
		return false;
	}
}
