/*
 * Pre-creates a hidden marionette and summons it in front of the owner when the owner dies during
 * BattleBegin, as long as a living unit of the owner's team is in the area. StartSkill subscribes
 * DiedCallback to the unit death event, and DisableSkill removes it unless the skill is already
 * disabled. On the owner's death the callback summons, pushes the "Ultimate" command,
 * unsubscribes, disables the skill and sets bDied so a later start does not subscribe again.
 */
using UnityEngine;

public class Skill_Tag : Skill
{
	static readonly string name_ForSeconds = "ForSeconds_ST";
	
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

	protected float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

	int iSummonIndex;
	float WaitReviveTime;

	Minion_Marionette Marionette;
	bool bDied;

	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0f;
		TickTime_AutoAI = 0f;
	}
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		iSummonIndex = int.Parse(Res_Skill.Param2);

		Singleton<EffectPool>.instance.ForcePrecache(3108, 1);

		// The cast throws if the spawned unit is not a Minion_Marionette; the puppet then waits
		// hidden until the owner dies.
		Marionette = (Minion_Marionette)GC.Spawn(iSummonIndex, Owner.GetTeamIndex(), ResCreature.eType.Minion_Marionette, Vector3.zero, Quaternion.identity, Owner, this);
		Marionette.Spawn(false);
	}

	public override void Action()
	{
	}

	public override bool IsUsable()
	{
		return true;
	}
	
	public override bool IsUsableAI()
	{
		return true;
	}

	protected override void StartSkill()
	{
		base.StartSkill();
		
		if(!bDied)
			GC.UnitDiedCallbacks += new UnitDelegate(DiedCallback);
	}

	public override void DisableSkill()
	{
		// Owner에 대한 사망 이벤트를 뺀다.
		if(!bIsDisable)
		{
			// A new delegate built from the same method compares equal, so this removes the one
			// added in StartSkill.
			GC.UnitDiedCallbacks -= new UnitDelegate(DiedCallback);
		}
		base.DisableSkill();
	}

	void DiedCallback(Unit ut)
	{
		// 자신의 사망일 때만 해당 구간을 체크한다.
		if(Owner != ut)
			return;

		SummonMinion();
		
		// 소환한 후부터는 이 스킬은 더이상 관련이 없으니 Unregist.
		GC.UnitDiedCallbacks -= new UnitDelegate(DiedCallback);
		// DisableSkill may try the removal again; removing a delegate that is no longer there
		// leaves the list unchanged.
		DisableSkill();

		bDied = true;
	}

	void SummonMinion()
	{
		if(GC.battleState != GameController.BattleState.BattleBegin)
			return;

		int i;
		for(i=0; i<GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if(Owner.GetTeamIndex() == ut.GetTeamIndex() && !ut.isDied)
				break;
		}


		// The loop reaches the end only when no living unit of the owner's team was found.
		if(i >= GC.GetCurrentAreaUnitNum())
			return;

		Marionette.Summon(Owner.GetFeetPosition(), GetSummonTime(fForSeconds), Minion_Marionette.eSummonType.Stay, Minion_Marionette.eSummonLocation.Forward, "Ultimate");
		Marionette.PushCommend("Ultimate");
	}
}
