/*
 * Watches units through their crowd-control delegate and, when that delegate fires, may send a
 * pre-spawned marionette to appear behind the unit that applied the crowd control. SetParameters
 * spawns the marionette. StartSkill and Tick maintain the target set, and EnterUnit and LeaveUnit
 * attach and detach the handler on each target. The handler records the attacker and calls Action,
 * and Active summons the marionette against that attacker and then clears it.
 */
using UnityEngine;

public class Skill_TolerateEnd : Skill
{
	public static readonly string name_PlayRate = "TolerateEnd_PlayRate";

	public static readonly string name_DamageRate = "TolerateEnd_DamageRate";

	private CryptoFloat encryptedPlayRate = new CryptoFloat(name_PlayRate, 0f);

	private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	private float fPlayRate
	{
		get
		{
			return encryptedPlayRate.value;
		}
		set
		{
			encryptedPlayRate.value = value;
		}
	}

	private float fDamageRate
	{
		get
		{
			return encryptedDamageRate.value;
		}
		set
		{
			encryptedDamageRate.value = value;
		}
	}

	private int iSummonIndex;

	private Minion_Marionette.eSummonType SummonType;

	private Minion_Marionette.eSummonLocation SummonPos;

	private string SummonAction;

	private Minion_Marionette Marionette;

	private bool bUseOwnerAttackPower;

	private Unit utCCAttacker;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		fPlayRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		// int.Parse throws if Param3 is not an integer, unlike the TryParse fallbacks in other
		// skills.
		iSummonIndex = int.Parse(Res_Skill.Param3);
		SummonType = Utility.Game.ParseToEnum<Minion_Marionette.eSummonType>(Res_Skill.Param4, true);
		SummonAction = Res_Skill.Param5;
		SummonPos = Utility.Game.ParseToEnum<Minion_Marionette.eSummonLocation>(Res_Skill.Param6, true);
		if (!string.IsNullOrEmpty(Res_Skill.Param7))
		{
			// Only "1" enables this, and an empty Param7 leaves the field false.
			bUseOwnerAttackPower = ((int.Parse(Res_Skill.Param7) == 1) ? true : false);
		}
		Singleton<EffectPool>.instance.ForcePrecache(3108, 1);
		// A marionette is spawned on every SetParameters call, so Owner and GC must already be set
		// when it runs.
		Marionette = GC.Spawn(iSummonIndex, Owner.GetTeamIndex(), ResCreature.eType.Minion_Marionette, Vector3.zero, Quaternion.identity, Owner, this) as Minion_Marionette;
		Marionette.Spawn(false);
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 0.5f;
		TickTime_AutoAI = 0f;
	}

	protected override void StartSkill()
	{
		if (FindTarget(Owner) == null)
		{
			AddTarget(Owner);
		}
	}

	public override bool IsUsable()
	{
		return true;
	}

	public override bool IsUsableAI()
	{
		return true;
	}

	public override bool EnterUnit(Unit ut)
	{
		if (!base.EnterUnit(ut))
		{
			return false;
		}
		ut.delegate_CrowdControl += delegate_CrowdControl;
		return true;
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		ut.delegate_CrowdControl -= delegate_CrowdControl;
	}

	private bool delegate_CrowdControl(Unit Victim, Skill sk, float time)
	{
		if (IsUsableCoolTime())
		{
			// The roll uses fPlayRate, a Param1 percentage such as 30 that becomes 0.3. The
			// handler returns false on every path.
			if (!Utility.Math.IsInRandom(fPlayRate, 1f))
			{
				return false;
			}
			if (Owner.IsCanTarget(Victim, true, false, true, true, false))
			{
				utCCAttacker = sk.owner;
				Action();
			}
		}
		return false;
	}

	public override void Action()
	{
		// Without a recorded attacker nothing starts, so calling Action outside the handler does
		// nothing.
		if (utCCAttacker == null)
		{
			return;
		}
		base.Action();
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		if (utCCAttacker == null || Marionette == null)
		{
			return false;
		}
		Marionette.Summon(Owner.GetFeetPosition(), 5f, SummonType, SummonPos, SummonAction, bUseOwnerAttackPower);
		Marionette.PushCommend(SummonAction);
		Marionette.UnLockTarget();
		Marionette.unitTarget = utCCAttacker;
		Vector3 position = utCCAttacker.GetFeetPosition();
		// Places the marionette 2 units behind the attacker, opposite the way it faces.
		position -= utCCAttacker.tr.forward * 2f;
		Marionette.SetPosition(position);
		Marionette.SetLookat(utCCAttacker.GetFeetPosition());
		// Clearing the attacker means each summon needs a fresh crowd-control trigger.
		utCCAttacker = null;
		return true;
	}

	protected override void Tick()
	{
		if (owner.isDied || !owner.isSpawn)
		{
			RemoveAllTargets();
			return;
		}
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = GC.GetCurrentAreaUnit(i);
			TargetElement targetElement = FindTarget(currentAreaUnit);
			// Units that stop passing this filter are removed and new ones are added, so the
			// watched set follows the area on each half-second tick.
			if (Owner.IsCanTarget(currentAreaUnit, true, true, false, true, false))
			{
				if (targetElement == null)
				{
					AddTarget(currentAreaUnit, null, Skill.EPlayEffectPosition.Feet, false, false);
				}
			}
			else if (targetElement != null)
			{
				RemoveTarget(currentAreaUnit);
			}
		}
	}
}
