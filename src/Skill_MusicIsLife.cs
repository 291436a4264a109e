/*
 * Runs a timed aura. On cast it marks every unit passing the owner's targeting check as a target,
 * plays skill and tent effects, and reports attack, defense and speed rating bonuses through the
 * rating overrides. Every two seconds, Tick heals each living target by a share of the owner's
 * defense and damages each unit that passes a second targeting check. eActionStep keeps
 * SkillAction and Active from repeating the setup within one cast, and Action resets that step and
 * the timers. When fForSeconds runs out, Tick removes all targets, and SkillEnd clears targets and
 * effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_MusicIsLife : Skill
{
	/// <summary>
	/// Path of the child bone under the owner's model that the tent effect attaches to when it is
	/// found.
	/// </summary>
	private static readonly string name_BoneName		= "Bip001/Bip001 Footsteps";
	private static readonly string name_ForSeconds		= "MusicIsLife_FS";
	private static readonly string name_IncScale		= "MusicIsLife_IncScale";
	private static readonly string name_IncAtkRate		= "MusicIsLife_IncAtkRate";
	private static readonly string name_IncDefRate		= "MusicIsLife_IncDefRate";
	private static readonly string name_IncAtkNMovSpeedRate	= "MusicIsLife_IncAtkNMovSpeedRate";
	private static readonly string name_TickDamageRate		= "MusicIsLife_TickDamageRate";
	private static readonly string name_HealRate		= "MusicIsLife_HealRate";

	private CryptoFloat		encryptedForSeconds			= new CryptoFloat(name_ForSeconds, 0);
	private CryptoFloat		encryptedIncScale			= new CryptoFloat(name_IncScale, 0);
	private CryptoFloat		encryptedIncAtkRate			= new CryptoFloat(name_IncAtkRate, 0);
	private CryptoFloat		encryptedIncDefRate			= new CryptoFloat(name_IncDefRate, 0);
	private CryptoFloat		encryptedIncAtkNMovSpeedRate= new CryptoFloat(name_IncAtkNMovSpeedRate, 0);
	private CryptoFloat		encryptedTickDamageRate		= new CryptoFloat(name_TickDamageRate, 0);
	private CryptoFloat		encryptedHealRate			= new CryptoFloat(name_HealRate, 0);
	
	private float	fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}
	private float	fIncScale
	{
		get { return encryptedIncScale.value; }
		set { encryptedIncScale.value = value; }
	}
	private float	fIncAtkRate
	{
		get { return encryptedIncAtkRate.value; }
		set { encryptedIncAtkRate.value = value; }
	}

	private float	fIncDefRate
	{
		get { return encryptedIncDefRate.value; }
		set { encryptedIncDefRate.value = value; }
	}
	private float	fIncAtkNMovSpeedRate
	{
		get { return encryptedIncAtkNMovSpeedRate.value; }
		set { encryptedIncAtkNMovSpeedRate.value = value; }
	}
	private float	fTickDamageRate
	{
		get { return encryptedTickDamageRate.value; }
		set { encryptedTickDamageRate.value = value; }
	}
	private float	fHealRate
	{
		get { return encryptedHealRate.value; }
		set { encryptedHealRate.value = value; }
	}

	Effect			effSkill;
	Effect			effTent;
	int				iEffIndex_Skill;
	int				iEffIndex_Tent;
	int				iEffIndex_Damage;
	Transform		bone;

	enum EActionStep
	{
		Ready = 0,
		Attack,
	};

	EActionStep		eActionStep;
	/// <summary>
	/// Both timers hold Time.time values once Active runs; -1 marks them unset.
	/// </summary>
	float			fStartTime = -1f;
	float			fTickTime = -1f;
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Param1 is the duration in seconds; Param2 to Param7 are percentages scaled by 0.01, so
		// 20 becomes 0.2.
		fForSeconds				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fIncScale				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fIncAtkRate				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		fIncDefRate				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
		fIncAtkNMovSpeedRate	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
		fHealRate				= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;

		fTickDamageRate			= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel) * 0.01f;
		int t=0;
		// 이펙트 인덱스 설정.
		string[] strEffect = Res_Skill.Param8.Split(',');
		if (int.TryParse(strEffect[0], out t))
		{
			iEffIndex_Skill = t;
		}

		if (int.TryParse(strEffect[1], out t))
		{
			iEffIndex_Tent = t;
		}

		if (int.TryParse(strEffect[2], out t))
		{
			iEffIndex_Damage = t;
		}

		if (iEffIndex_Skill > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Skill, 1);
		}
		if (iEffIndex_Tent > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Tent, 1);
		}
		if (iEffIndex_Damage > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 3);
		}
		Singleton<EffectPool>.instance.ForcePrecache(1500, 3);
		Singleton<EffectPool>.instance.ForcePrecache(1502, 3);
		Singleton<EffectPool>.instance.ForcePrecache(1504, 3);

		// bone may end up null; Active then places the tent effect at the owner's feet instead.
		bone = Owner.model.transform.FindChild(name_BoneName);
	}

	/// <summary>
	/// The bonus does not depend on the unit passed in; attack speed and run speed both use
	/// fIncAtkNMovSpeedRate.
	/// </summary>
	public override float	GetAddAttackPower_Rating(Unit ut)
	{
		return fIncAtkRate;
	}
	public override float	GetAddDefense_Rating(Unit ut)
	{
		return fIncDefRate;
	}
	public override float	GetAddAttackSpeed_Rating(Unit ut)
	{
		return fIncAtkNMovSpeedRate;
	}
	public override float	GetAddRunSpeed_Rating(Unit ut)
	{
		return fIncAtkNMovSpeedRate;
	}

	public override void Action()
	{
		// Reset before base.Action so each cast starts in Ready with unset timers.
		fTickTime = -1f;
		fStartTime = -1f;
		eActionStep = EActionStep.Ready;
		base.Action ();
	}

	protected override void SkillAction(string AniName)
	{
		if (eActionStep == EActionStep.Ready)
		{
			if (Active())
			{
				// The loop animation runs one second longer than the buff duration, and the step
				// change makes later SkillAction calls in this cast do nothing.
				Owner.SkillLoopAction(AniName, this, fForSeconds+1f);
				eActionStep = EActionStep.Attack;
			}
		}
	}

	public override bool Active ()
	{
		// Outside the Ready step, Active returns true without repeating the setup.
		if (eActionStep == EActionStep.Ready)
		{
			if (!base.Active())
				return false;

			// Target
			for (int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit ut = GC.GetCurrentAreaUnit(i);
				if (Owner.IsCanTarget(ut, true, true, false))
				{
					AddTarget(ut, null, EPlayEffectPosition.Feet);
				}
			}

			if (Targets.Count > 0)
			{
				StartCoroutine(ShowBuffEffect());
			}

			// Effect
			if (iEffIndex_Skill>0)
			{
				// Both effects last fForSeconds plus 0.1 seconds, so they end just after the buff
				// window.
				effSkill = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Skill, Owner.thisGameObject, false, false, false, 0f, fForSeconds + 0.1f);
				if (effSkill != null)
				{
					effSkill.PlayEffect(Owner.tr_Bip001);
				}
			}

			if (iEffIndex_Tent>0)
			{
				if (bone!=null)
				{
					effTent = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Tent, Owner.thisGameObject, false, false, true, 0f, fForSeconds + 0.1f);
					if (effTent != null)
					{
						effTent.PlayEffect(bone);
					}
				}
				else
				{
					effTent = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Tent, Owner.thisGameObject, true, false, true, 0.5f, fForSeconds + 0.1f);
					if (effTent != null)
					{
						effTent.PlayEffect(Owner.GetFeetPosition());
					}
				}
			}

			// Both timers start now: fTickTime drives the two-second heal and damage ticks, and
			// fStartTime marks the start of the buff window.
			fTickTime = Time.time;
			fStartTime = Time.time;
		}

		return true;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI ())
			return false;

		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	IEnumerator ShowBuffEffect()
	{
		// Waits one frame, then plays the attack, defense and attack-speed buff effects on every
		// target 1.5 seconds apart; Targets.Count is read again in each loop, so targets removed
		// meanwhile are skipped.
		yield return null;

		Skill.EPlayEffectPosition eEffectPlayType = EPlayEffectPosition.AttachBone;
		for (int i=0; i<Targets.Count; i++)
		{
			Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffAttack, Targets[i].Target, out eEffectPlayType);
			if (eff != null)
			{
				eff.PlayEffect(Targets[i].Target, eEffectPlayType);
			}
		}

		yield return new WaitForSeconds(1.5f);

		for (int i=0; i<Targets.Count; i++)
		{
			Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffDef, Targets[i].Target, out eEffectPlayType);
			if (eff != null)
			{
				eff.PlayEffect(Targets[i].Target, eEffectPlayType);
			}
		}

		yield return new WaitForSeconds(1.5f);

		for (int i=0; i<Targets.Count; i++)
		{
			Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffAttackSpeed, Targets[i].Target, out eEffectPlayType);
			if (eff != null)
			{
				eff.PlayEffect(Targets[i].Target, eEffectPlayType);
			}
		}
	}

	public override  void SkillEnd()
	{
		base.SkillEnd();

		RemoveAllTargets();

		if (effSkill != null)
		{
			effSkill.TurnOffEffect(0.1f, false);
			effSkill = null;
		}
		if (effTent != null)
		{
			effTent.TurnOffEffect(0.1f, false);
			effTent = null;
		}
		// After the effects stop, the owner is left unable to move or search and without a unit
		// target.
		Owner.canMove = false;
		Owner.canSearch = false;
		Owner.unitTarget = null;
	}

	// 해당 타겟의 존재 여부 확인, 주었던 버프 제거.
	protected override void Tick()
	{
		// With no targets, both healing and damage are skipped; after expiry RemoveAllTargets
		// empties the list, so Tick does nothing more.
		if (Targets.Count <= 0)
		{
			return;
		}

		// Heal per tick is owner defense times fHealRate; for example, 200 defense at 0.15 gives
		// 30.
		double dHealAmount = Owner.GetDefense() * fHealRate;
		// 틱 체크 2초
		if (fTickTime + 2f < Time.time)
		{
			// 회복
			for (int i=0; i<Targets.Count; i++)
			{
				if (Targets[i].Target.isDied==false)
				{
					GC.Heal(Owner, Targets[i].Target, dHealAmount, this);
					
					Skill.EPlayEffectPosition eEffectPlayType;
					Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Targets[i].Target, out eEffectPlayType);
					if (eff != null)
					{
						eff.PlayEffect(Targets[i].Target, eEffectPlayType);
					}
				}
			}

			// 대미지
			float fAtkDamage		= 0f;
			float fOrigAtkDamage	= 0f;
			bool IsCritical			= false;
			bool bPiercing			= false;
			bool bEvasion			= false;
			for (int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
			{
				Unit ut = GC.GetCurrentAreaUnit(i);
				if (Owner.IsCanTarget(ut, false, true, false))
				{
					// Damage per unit is GC.GetDoT for this owner and unit times fTickDamageRate,
					// applied directly through TakeDamage; the flags are reset for each unit
					// because TakeDamage takes them by reference.
					fAtkDamage			= GC.GetDoT(Owner, ut) * fTickDamageRate;
					fOrigAtkDamage = fAtkDamage;
					IsCritical		= false;
					bPiercing		= false;
					bEvasion		= false;
					ut.TakeDamage(Owner, ref fAtkDamage, ref IsCritical, ref bEvasion, ref bPiercing, this, ref fOrigAtkDamage, 0, true);

					if (iEffIndex_Damage > 0)
					{
						Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, ut.thisGameObject, true, false, true, 0.0f, 0.0f);
						if (eff)
						{
							eff.PlayEffect(ut.GetBip001Position());
						}
					}
				}
			}

			// Advancing by exactly two seconds keeps ticks on a fixed schedule. With Active at 10
			// and fForSeconds 7, ticks fire on the first Tick after 12, 14 and 16, and targets are
			// removed after 17, giving three heal and damage ticks.
			fTickTime += 2f; 
		}

		if (fStartTime + fForSeconds < Time.time)
		{
			RemoveAllTargets();
			fStartTime = -1f;
		}
	}
}
