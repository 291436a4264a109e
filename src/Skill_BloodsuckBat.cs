/*
 * Runs a life-drain skill. On activation, each unit that passes the owner's targeting check with
 * the first flag false is marked, either at once or when a projectile reaches it. Tick then
 * damages every marked unit at a fixed interval and heals every unit that passes the check with
 * the first flag true, by the largest single HP loss of that tick times the heal rate.
 * SetParameters must run first, since it fills the encrypted rates, the tick limit and the effect
 * ids. Action clears the tick clock and Active restarts it; the drain ends after the configured
 * number of ticks or when the owner dies.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Utility;
using System.Globalization;

public class Skill_BloodsuckBat : Skill
{
	/// <summary>
	/// Turned on by Tick once ticking has started, and returned by IsShowDamageHud.
	/// </summary>
	private bool bShowDamageHud;

	/// <summary>
	/// Each tuning value is held in a CryptoFloat built with one of the name strings below, and
	/// read and written only through the matching property.
	/// </summary>
	private CryptoFloat encryptedTickSeconds = new CryptoFloat(Skill_BloodsuckBat.name_TickSeconds, 0f);

	private CryptoFloat encryptedTickDamageRate = new CryptoFloat(Skill_BloodsuckBat.name_TickDamageRate, 0f);

	private CryptoFloat encryptedDamageRate = new CryptoFloat(Skill_BloodsuckBat.name_DamageRate, 0f);

	private CryptoFloat encryptedHealRate = new CryptoFloat(Skill_BloodsuckBat.name_HealRate, 0f);

	private CryptoFloat encryptedMaxCount = new CryptoFloat(Skill_BloodsuckBat.name_MaxCount, 0f);

	private CryptoFloat encryptedCurCount = new CryptoFloat(Skill_BloodsuckBat.name_MaxCount, 0f);

	/// <summary>
	/// Effect id shown on each marked unit; 2018 is the fallback when Param5 does not parse as an
	/// integer.
	/// </summary>
	private int iTakeEffect = 2018;

	/// <summary>
	/// Effect id played on each healed unit; 1004 is the fallback when Param6 does not parse.
	/// </summary>
	private int iHealEffect = 1004;

	/// <summary>
	/// Time from which the tick interval is counted; any value of 0 or below means no drain is
	/// running.
	/// </summary>
	private float fTickTime = -1f;

	private static readonly string name_DamageRate = "Skill_BloodsuckBat";

	private static readonly string name_TickDamageRate = "Skill_BloodsuckBat_Tick";

	private static readonly string name_TickSeconds = "Skill_BloodsuckBat_TickSeconds";

	private static readonly string name_HealRate = "Skill_BloodsuckBat_HealRate";

	private static readonly string name_MaxCount = "Skill_BloodsuckBat_MaxCount";

	private static readonly string name_CurCount = "Skill_BloodsuckBat_CurCount";

	/// <summary>
	/// HP threshold for the AI check, read from the table as a percentage and stored as a fraction,
	/// so 50 becomes 0.5.
	/// </summary>
	private float fActiveHPPercent = 50f;

	private float fTickSeconds
	{
		get
		{
			return (float)this.encryptedTickSeconds.value;
		}
		set
		{
			this.encryptedTickSeconds.value = value;
		}
	}

	private float fTickDamageRate
	{
		get
		{
			return (float)this.encryptedTickDamageRate.value;
		}
		set
		{
			this.encryptedTickDamageRate.value = value;
		}
	}

	private float fDamageRate
	{
		get
		{
			return (float)this.encryptedDamageRate.value;
		}
		set
		{
			this.encryptedDamageRate.value = value;
		}
	}

	private float fHealRate
	{
		get
		{
			return (float)this.encryptedHealRate.value;
		}
		set
		{
			this.encryptedHealRate.value = value;
		}
	}

	private int iMaxCount
	{
		get
		{
			return (int)this.encryptedMaxCount.value;
		}
		set
		{
			this.encryptedMaxCount.value = (float)value;
		}
	}

	private int iCurCount
	{
		get
		{
			return (int)this.encryptedCurCount.value;
		}
		set
		{
			this.encryptedCurCount.value = (float)value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 sets how many ticks run, with the int cast dropping any fraction (3.7 gives 3);
		// Param3, Param4 and Param8 are percentages turned into fractions, e.g. 25 becomes 0.25.
		this.iMaxCount = (int)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
		this.fTickSeconds = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
		this.fTickDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel) * 0.01f;
		this.fDamageRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel) * 0.01f;
		this.fHealRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param8, fSkillLevel) * 0.01f;
		// Resets the tick counter so each new parameter set starts from zero.
		this.iCurCount = 0;
		if (!int.TryParse(this.Res_Skill.Param5, out this.iTakeEffect))
		{
			this.iTakeEffect = 2018;
		}
		if (!int.TryParse(this.Res_Skill.Param6, out this.iHealEffect))
		{
			this.iHealEffect = 1004;
		}
		// Parsed with the invariant culture so a decimal point reads the same on every locale; the
		// fallback reassigns 50, so the scaling below starts from a fresh value on every call and
		// never compounds.
		if (!float.TryParse(this.Res_Skill.Param7, NumberStyles.Float, CultureInfo.InvariantCulture, out this.fActiveHPPercent))
		{
			this.fActiveHPPercent = 50f;
		}
		this.fActiveHPPercent *= 0.01f;
		// Four instances of each effect are precached only when its id is positive; an id of zero
		// or below turns that effect off throughout the skill.
		if (this.iTakeEffect > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(this.iTakeEffect, 4);
		}
		if (this.iHealEffect > 0)
		{
			Singleton<EffectPool>.instance.ForcePrecache(this.iHealEffect, 4);
		}
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}
		// Counts units that pass the same targeting flags as the heal in Tick and sit at or below
		// the HP threshold; e.g. 400 of 1000 HP is 0.4, which counts against a 0.5 threshold.
		int lowHpAllyCount = 0;
		for (int i = 0; i < this.GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = this.GC.GetCurrentAreaUnit(i);
			if (this.Owner.IsCanTarget(currentAreaUnit, true, true, false, true, false))
			{
				float hpRatio = (float)(currentAreaUnit.GetHP() / currentAreaUnit.GetMaxHP());
				if (hpRatio <= this.fActiveHPPercent)
				{
					lowHpAllyCount++;
				}
			}
		}
		// Two or more low units always allow use; exactly one allows it only when the IsInRandom
		// roll passes; none forbids it.
		if (lowHpAllyCount >= 2)
		{
			return true;
		}
		if (lowHpAllyCount > 0)
		{
			if (Utility.Math.IsInRandom(0.6f, 1f))
			{
				return true;
			}
		}
		else
		{
			return false;
		}
		return false;
	}

	public override void Action()
	{
		base.Action();
		// A negative clock keeps Tick idle between the cast and Active.
		this.fTickTime = -1f;
	}

	public override bool Active()
	{
		if (!base.Active())
		{
			return false;
		}
		// With a bullet resource, marking waits for the projectile's callback; otherwise the unit
		// is marked at once.
		for (int i = 0; i < this.GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit currentAreaUnit = this.GC.GetCurrentAreaUnit(i);
			if (this.Owner.IsCanTarget(currentAreaUnit, false, true, false, true, false))
			{
				if (this.Res_Skill.BulletResID > 0)
				{
					Projectile projectile = Singleton<ProjectilePool>.instance.GetProjectile(this.Res_Skill.BulletResID);
					projectile.Play(this.Owner, currentAreaUnit, this.Owner.GetSkillEventBoneLocation(0), this, Projectile.EDamageType.Callback, 0f, 0f, 1f, new Projectile.Callback(this.Projectile_Callback), 0f);
				}
				else
				{
					this.RegisterTarget(currentAreaUnit);
				}
			}
		}
		// The first drain is due once Time.time passes this value plus fTickSeconds; e.g. Active
		// at 10 s with 2 s ticks drains first after 13 s.
		this.fTickTime = Time.time + 1f;
		this.iCurCount = 0;
		return true;
	}

	private void RegisterTarget(Unit InTarget)
	{
		// The effect stays null when the take effect is turned off, and is handed to AddTarget
		// together with the unit.
		Effect effect = null;
		if (this.iTakeEffect > 0)
		{
			effect = Singleton<EffectPool>.instance.GetEffect(this.iTakeEffect, InTarget.thisGameObject, true, false, true, 0f, 0f);
		}
		base.AddTarget(InTarget, effect, Skill.EPlayEffectPosition.Feet, true, false);
	}

	private void Projectile_Callback(Unit InOwner, Unit InTarget)
	{
		// Callbacks from projectiles fired by another unit are ignored.
		if (InOwner != this.Owner)
		{
			return;
		}
		this.RegisterTarget(InTarget);
	}

	public override bool IsShowDamageHud()
	{
		return this.bShowDamageHud;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		// Every drain hit uses the per-tick rate; the factor returned by
		// GetSkillDamageRate_AddedProperty multiplies the damage, and iStep comes from that call.
		fDamage *= base.GetSkillDamageRate_AddedProperty(Victim, this.fTickDamageRate, out iStep);
		return true;
	}

	protected override void Tick()
	{
		// If the owner dies, all marks are dropped and nothing else runs this frame.
		if (this.owner.isDied)
		{
			this.RemoveAllTargets();
			return;
		}
		if (this.fTickTime > 0f)
		{
			float healAmount = 0f;
			// healAmount holds the largest HP loss caught in this frame, and it stays 0 on frames with no
			// tick, so no heal happens then.
			this.bShowDamageHud = true;
			// At most one tick fires per frame; if several intervals have passed, the clock moves
			// one interval per frame until it catches up.
			if (this.fTickTime + this.fTickSeconds < Time.time)
			{
				int i = 0;
				while (i < this.Targets.Count)
				{
					// Each target's own tick time moves in step with the skill clock.
					this.Targets[i].TickTime += this.fTickSeconds;
					Unit target = this.Targets[i].Target;
					// HP is read before and after the attack, so the loss measured is what this
					// hit removed after the whole damage pipeline.
					double hp = target.GetHP();
					this.GC.Attack(this.Owner, target, this, 1f);
					float hpLoss = (float)(hp - target.GetHP());
					if (healAmount < hpLoss)
					{
						healAmount = hpLoss;
					}
					// The step comes from SmartIterator instead of a fixed 1; a return of 0 keeps
					// i on the same slot.
					i += base.SmartIterator(target);
				}
				this.fTickTime += this.fTickSeconds;
				this.iCurCount++;
			}
			// Example: a largest loss of 120 with a heal rate of 0.3 heals 36 to each unit that
			// passes the targeting check.
			healAmount *= this.fHealRate;
			if (healAmount > 0f)
			{
				for (int j = 0; j < this.GC.GetCurrentAreaUnitNum(); j++)
				{
					Unit currentAreaUnit = this.GC.GetCurrentAreaUnit(j);
					if (this.Owner.IsCanTarget(currentAreaUnit, true, true, false, true, false))
					{
						this.GC.Heal(this.Owner, currentAreaUnit, healAmount, this, null);
						Effect effect = null;
						if (this.iHealEffect > 0)
						{
							Skill.EPlayEffectPosition ePlayEffectPosition;
							effect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)this.iHealEffect, currentAreaUnit, out ePlayEffectPosition);
							if (effect != null)
							{
								effect.PlayEffect(currentAreaUnit, ePlayEffectPosition);
							}
						}
					}
				}
			}
			// Once the tick count reaches the limit, the marks are removed and the clock goes
			// negative; with a limit of 0 this happens on the first frame after Active.
			if (this.iCurCount >= this.iMaxCount)
			{
				this.RemoveAllTargets();
				this.fTickTime = -1f;
			}
		}
	}
}
