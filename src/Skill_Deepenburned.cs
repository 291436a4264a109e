/*
 * Turns on a timed burning aura around the owner in response to melee hits. PostTakeDamage calls
 * Action when the owner takes a non-skill hit from a melee attacker while the skill is usable.
 * Active then calls TurnOn, which starts the damage schedule, sets the end time and plays the body
 * effect. Every 0.2 seconds Tick checks the schedule and hits nearby enemies for a share of the
 * owner's max HP. It calls TurnOff after fForSeconds or when the owner dies.
 */
using UnityEngine;

public class Skill_Deepenburned : Skill 
{
	static readonly string name_Radius = "Deepenburned_Radius";
	CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0f);
	float	fRadius
	{
		get { return encryptedRadius.value; }
		set { encryptedRadius.value = value; }
	}
	static readonly string name_TickTime = "Deepenburned_TickTime";
	CryptoFloat encryptedDamageTickTime = new CryptoFloat(name_TickTime, 0f);
	float	fDamageTickTime
	{
		get { return encryptedDamageTickTime.value; }
		set { encryptedDamageTickTime.value = value; }
	}
	static readonly string name_Damage = "Deepenburned_Damage";
	CryptoFloat encryptedDamage = new CryptoFloat(name_Damage, 0f);
	float	fDamageRateMaxHP
	{
		get { return encryptedDamage.value; }
		set { encryptedDamage.value = value; }
	}
	static readonly string name_ForSeconds = "Deepenburned_ForSeconds";
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	float	fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}

    int iEffectBody;
    int iEffectDamage;
    
    public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
		fRadius = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel);
		fDamageTickTime = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel);
		// Param4 is a percentage of max HP, so 2 becomes 0.02.
		fDamageRateMaxHP = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel) * 0.01f;


        int iTemp;
        if (int.TryParse(this.Res_Skill.Param5, out iTemp))
		{
			iEffectBody = iTemp;
		}
		if (int.TryParse(this.Res_Skill.Param6, out iTemp))
		{
			iEffectDamage = iTemp;
        }

        PrecacheEffect(iEffectBody, 1);
        PrecacheEffect(iEffectDamage, 1);
    }

    /// <summary>
    /// TurnOn replaces this with the current time, so damage is due at once.
    /// </summary>
    float fNextDamageTime = float.MaxValue;

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC
                                , float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);


		TickTime = 0.2f;

		TickTime_AutoAI = 0f;       // No AutoAI
	}

    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }
    
    public override bool IsUsableAI()
	{
		// The AI never selects this skill. It is triggered through PostTakeDamage instead.
		return false;
	}

	/// <summary>
	/// Replaces the base checks with three of its own: the owner can control skills, its AI is not
	/// already in a skill state, and the cooldown has run out.
	/// </summary>
	public override bool IsUsable()
	{
		if (!Owner.IsCanSkillControl())
			return false;

		if(Owner.aiController.IsUsingSkillState())
		{
			return false;
		}

		if (!IsUsableCoolTime())
			return false;

		return true;
	}

    // Called after being lowered hp
    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (Victim != Owner)
            return true;

        if (!IsUsable())
            return true;

        // Only hits that carry no skill, or whose skill reports IsSkillAttack false, count, and
        // only from melee attackers.
        if((sk==null || false==sk.IsSkillAttack()))
        {
            if (Attacker.isMeleeType)
                Action();
        }
        return true;
    }

    public override bool Active()
    {
		if (!base.Active())
			return false;

		TurnOn();
		return true;
	}

	void TickDamage(Unit Target)
	{
		bool b1, b2, b3;
		b1 = b2 = b3 = false;
		float fRange = fRadius;
		// Called with the owner, so damage follows the owner's HP, not the victim's: 5000 max HP
		// at 0.02 deals 100 to each enemy.
		float fDamage = (float)Target.GetMaxHP() * fDamageRateMaxHP;
        float fOriDamage = fDamage;

        for (int i=0;i< GC.GetCurrentAreaUnitNum();i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

			if (ut.GetTeamIndex() == Target.GetTeamIndex())
                continue;
			if (ut.IsInRadius(Target.GetFeetPosition(), fRange))
			{
				// TakeDamage takes these by reference and may change them, so each unit gets fresh
				// copies and one unit's result never carries over to the next.
				float fTargetDamage = fDamage, fTargetOriDamage = fOriDamage;
				bool bt1 = b1, bt2 = b2, bt3 = b3;
				ut.TakeDamage(Target, ref fTargetDamage, ref bt1, ref bt2, ref bt3, this, ref fTargetOriDamage, 0, true);
				if (this.iEffectDamage > 0)
				{
					Effect eff = EffectPool.instance.GetEffect(iEffectDamage, ut.thisGameObject);
					if (eff != null)
						eff.PlayEffect(ut.GetCenterPosition());
				}
			}
		}
	}

	void TurnOn()
	{
		bTurnOn = true;
		fNextDamageTime = Time.time;        // immediately damage
        EndTime = Time.time + this.fForSeconds;
	
		effTurnOn = EffectPool.instance.GetEffect(iEffectBody, Owner.thisGameObject);
		if (effTurnOn != null)
			effTurnOn.PlayEffect(Owner.GetBip001Position());
	}
	void TurnOff()
	{
		if(!bTurnOn)
		{
			return;
		}
		// The guard stops a repeated TurnOff from turning the effect off twice.
		bTurnOn = false;
		if (effTurnOn != null)
			effTurnOn.TurnOffEffect();
	}

	bool bTurnOn = false;
	Effect effTurnOn;
	float EndTime;

	protected override void Tick()
	{
		if (!bTurnOn)
		{
			return;
		}
        if(owner.isDied)
        {
            TurnOff();
            return;
        }

		if(fNextDamageTime <= Time.time)
		{
			// Advancing from the scheduled time rather than from Time.time keeps ticks on a fixed
			// grid. With a 1-second interval from 10, damage falls due at 10, 11 and 12 even if
			// Tick runs at 10.1.
			fNextDamageTime += fDamageTickTime;

			// The schedule advances even outside BattleBegin, so intervals spent in other states
			// are skipped rather than stored up.
			if (GC.battleState == GameController.BattleState.BattleBegin)
			{
				TickDamage(this.Owner);
			}
		}

		// The end check runs after the damage step, so a tick due in the same call as expiry still
		// lands.
		if(this.EndTime < Time.time)
		{
			TurnOff();
		}
	}
}
