/*
 * Runs a timed area attack. Active starts a coroutine that plays one area effect centred on the
 * targetable units. The coroutine then calls GC.AttackRadius around the owner every fTickSeconds,
 * using the owner's sight as the radius, until iMaxCount ticks have run or the owner dies or
 * despawns. Each hit reaches CalcSkillDamage, which scales damage by a rate built from the level
 * parameters plus the attacker's piercing and critical strike rating, and plays the hit effects.
 * SetParameters has to run before Active, since it fills the rates, the interval, the count and
 * the effect indices.
 */
using UnityEngine;
using System.Collections;
using Utility;

public class Skill_AttackCommand : Skill
{
	static readonly string name_DamageRate	= "Skill_WideBleedingEx_DamageRate";
	static readonly string name_TickSeconds = "Skill_WideBleedingEx_TickSeconds";
	static readonly string name_MaxCount	= "Skill_WideBleedingEx_MaxCount";

	int iEffIndex_Skill = 0;
	int iEffIndex_Damage = 0;
	int iEffIndex_RandomDamage = 0;
    float fRandomEffectRate = 0.0f;

    Effect effSkill = null;

	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
	CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
	CryptoFloat encryptedMaxCount = new CryptoFloat(name_MaxCount, 0);

	float fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}

	float fTickSeconds
	{
		get { return encryptedTickSeconds.value; }
		set { encryptedTickSeconds.value = value; }
	}

	int iMaxCount
	{
		get { return (int)encryptedMaxCount.value; }
		set { encryptedMaxCount.value = value; }
	}

    float fPRate = 0f;
    float fCRate = 0f;

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

		// Each Param is an expression evaluated at the skill level, and percent values are scaled
		// by 0.01, so an evaluated 150 becomes a 1.5 multiplier.
		fDamageRate	   = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fTickSeconds   = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		iMaxCount	   = (int)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        fRandomEffectRate = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        int iGetValue = 0;
        // If a Param fails to parse, the field keeps its earlier value (0 on the first call), and
        // an index of 0 turns that effect off in CalcSkillDamage and PlayAreaEffect.
        if (int.TryParse(Res_Skill.Param5, out iGetValue))
        {
            iEffIndex_Damage = iGetValue;
        }
		PrecacheEffect(iEffIndex_Damage, 3);

        if (int.TryParse(Res_Skill.Param6, out iGetValue))
        {
            iEffIndex_RandomDamage = iGetValue;
        }

        if (int.TryParse(Res_Skill.Param7, out iGetValue))
        {
            iEffIndex_Skill = iGetValue;
        }

        fCRate = (float)MathEvaluator.Evaluate(Res_Skill.Param8, fSkillLevel) * 0.01f;
        fPRate = (float)MathEvaluator.Evaluate(Res_Skill.Param9, fSkillLevel) * 0.01f;

        PrecacheEffect(iEffIndex_RandomDamage, 3);
	}

	public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );

		TickTime = 0.0f;
        TickTime_AutoAI = 0.3f;
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() ) return false;
        // Ultimate skills count as usable with no targetable unit in the area; every other type
        // needs at least one.
        if(Type != ESkillType.Ultimate)
        {
		    for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		    {
			    Unit unit = GC.GetCurrentAreaUnit(i);
			    if( Owner.IsCanTarget(unit, false, true, false, true, false) )
			    {
				    return true;
			    }
		    }
		    return false;
        }
        return true;
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() ) return false;
		
		for( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
		{
			Unit unit = GC.GetCurrentAreaUnit(i);
			// Only the first targetable unit decides. A matching property returns true; otherwise
			// the method returns Math.IsInRandom(0.7f, 1.0f) without looking at later units.
			if( !Owner.IsCanTarget(unit, false, true, false, true, false) ) { continue; }
			
			if( IsNoneOrSameProperty(unit) ) return true;
			else return Math.IsInRandom(0.7f, 1.0f);
		}
		
		return false;
	}

	public override bool Active()
	{
		if(!base.Active())
			return false;

        StartCoroutine(StartTickDamage());
		return true;
	}

    protected void PlayAreaEffect()
    {
        if (iEffIndex_Skill > 0)
        {
            Vector3 v3Center = Vector3.zero;
            int iCenterCount = 0;

            for (int iUnit = 0; iUnit < GC.GetCurrentAreaUnitNum(); iUnit++)
            {
                Unit victim = GC.GetCurrentAreaUnit(iUnit);

                if (!Owner.IsCanTarget(victim, false, false, false, false, false))
                {
                    continue;
                }

                // Averages the feet positions of the units that pass; for example, units at x=0
                // and x=4 give a centre at x=2.
                v3Center += victim.GetFeetPosition();
                iCenterCount++;
            }

            effSkill = EffectPool.instance.GetEffect(iEffIndex_Skill, null, false, false, false);
            // The effect is fetched even when no unit qualified, but it is only played when the
            // count is non-zero, which also keeps the division below from dividing by zero.
            if (effSkill != null && iCenterCount > 0)
            {
                v3Center /= iCenterCount;
                effSkill.PlayEffect(v3Center);
            }
        }
    }

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
        float fCalCRating = CalculateGameManager.instance.GetCalculateGame().GetCriticalStrikeRating(Attacker);
        float fCalPRating = Attacker.GetPiercing();
        // Example: fDamageRate 1.5, fPRate 0.1 with piercing 20, and fCRate 0.05 with critical
        // rating 10 give 1.5 + 2.0 + 0.5 = 4.0. The result goes with the victim to
        // GetSkillDamageRate_AddedProperty, whose return value then scales fDamage.
        float fTotalRate = fDamageRate + (fPRate * fCalPRating) + (fCRate * fCalCRating);
		fDamage *= GetSkillDamageRate_AddedProperty(Victim, fTotalRate, out iStep);
        if (iEffIndex_Damage > 0)
        {
            Effect eff = EffectPool.instance.GetEffect(iEffIndex_Damage, null, false, false, true);
            if (eff != null)
            {
                eff.PlayEffect(Victim.GetCenterPosition());
            }

        }

        if (fRandomEffectRate > 0.0f && iEffIndex_RandomDamage > 0 &&
            Math.IsInRandom(fRandomEffectRate, 1.0f))
        {
            Effect eff = EffectPool.instance.GetEffect(iEffIndex_RandomDamage, null, false, false, true);
            if (eff != null)
            {
                Vector3 v3RandomAngle = Vector3.zero;

                // Random.Range with int arguments excludes the maximum, so the yaw is a whole
                // number from 0 to 359.
                v3RandomAngle.y = UnityEngine.Random.Range(0, 360);
                eff.PlayEffect(Victim.GetCenterPosition(), v3RandomAngle);
            }
        }
		return true;
	}

	IEnumerator StartTickDamage()
	{
        // Set before any yield so that SkillEnd, if called while ticks are pending, leaves
        // StopEffect to this coroutine.
        bRunCoroutine = true;
        
        PlayAreaEffect();

        yield return null;
        
		int iCurCount = 0;
		while( true )
		{
			// With fTickSeconds 0.5 and iMaxCount 4, hits land about 0.5, 1.0, 1.5 and 2.0 seconds
			// after the first frame yield.
			yield return new WaitForSeconds(fTickSeconds);
			
			if( Owner.isDied || !Owner.isSpawn )
			{
				break;
			}

			// The owner's feet position and sight are read again on every tick, so a moving owner
			// carries the damage area with it.
			GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), Owner.GetSight());
			++iCurCount;
			// The count is checked only after an attack, so an iMaxCount of 0 or less still gives
			// one tick.
			if( iCurCount >= iMaxCount ) break;
		}

        StopEffect();

		bRunCoroutine = false;
	}

    protected void StopEffect()
	{
	}

    bool    bRunCoroutine = false;

	public override void SkillEnd()
	{
		base.SkillEnd();
		
		// While the coroutine is running it calls StopEffect itself when it ends, so SkillEnd
		// calls it only when no coroutine is active.
		if( !bRunCoroutine ) StopEffect();
	}
}
