/*
 * Each blast lands on a randomly chosen targetable unit instead of a random point. Action resets
 * the step and count. The first successful Active starts the loop animation and adds the owner as
 * a tracked target. Each later Active in Looping picks TargetEnemy and starts DelayAttack, which
 * blasts at that unit's feet, or at the owner's feet when no unit qualifies. The tracked targets
 * are cleared when the count is reached and again in SkillEnd. IsInvincible always returns true,
 * and all seven resist getters return the same CC value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class Skill_FuryExplosion2 : Skill
{
	enum EAnimStep
	{
		Ready,
		Looping,
		End,
	}
	EAnimStep		animStep;

    /// <summary>
    /// This is written by Active and read by DelayAttack after that coroutine's first yield. The
    /// coroutine uses whatever value the field holds at that moment.
    /// </summary>
    Unit TargetEnemy;

    protected CryptoFloat encryptedDelaySeconds = new CryptoFloat("FuryExplosion2_DelaySeconds", 0.0f);
    protected float fDelaySeconds
    {
        get { return encryptedDelaySeconds.value; }
        set { encryptedDelaySeconds.value = value; }
    }

    protected CryptoFloat encryptedCurCount = new CryptoFloat("FuryExplosion2_CurCount", 0.0f);
    protected int iCurCount
    {
        get { return (int)encryptedCurCount.value; }
        set { encryptedCurCount.value = value; }
    }

    protected CryptoFloat encryptedMaxCount = new CryptoFloat("FuryExplosion2_MaxCount", 0.0f);
    protected int iMaxCount
    {
        get { return (int)encryptedMaxCount.value; }
        set { encryptedMaxCount.value = value; }
    }

    protected CryptoFloat encryptedAtkRadius = new CryptoFloat("FuryExplosion2_AtkRadius", 0.0f);
    protected float fAtkRadius
    {
        get { return encryptedAtkRadius.value; }
        set { encryptedAtkRadius.value = value; }
    }

    protected CryptoFloat encryptedDamageRate = new CryptoFloat("FuryExplosion2_DamageRate", 0.0f);
    protected float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    protected CryptoFloat encryptedResistCC = new CryptoFloat("FuryExplosion2_ResistCC", 0.0f);
    protected float fResistCC
    {
        get { return encryptedResistCC.value; }
        set { encryptedResistCC.value = value; }
    }

    int iEffIndex_Skill = 4076;
    int iEffIndex_Meteo = 4077;	// 메테오

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 and Param5 are percentages; for example, 30 becomes 0.3. Param3 is truncated to
        // an int.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDelaySeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fAtkRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        fResistCC = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;

        int tempData = 0;
        if (int.TryParse(Res_Skill.Param6, out tempData))
        {
            iEffIndex_Skill = tempData;
        }

        if (iEffIndex_Skill > 0)
        {
            PrecacheEffect(iEffIndex_Skill, 2);
        }
        
        if (int.TryParse(Res_Skill.Param7, out tempData))
        {
            iEffIndex_Meteo = tempData;
        }
        if (iEffIndex_Meteo > 0)
        {
            PrecacheEffect(iEffIndex_Meteo, 3);
        }

        Singleton<EffectPool>.instance.ForcePrecache(1030, 1);
	}
	
	public override void Init(ResSkill rs, ESkillType InType, string strAnim,
		Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.0f;
        TickTime_AutoAI = 0.3f;
	}
	
	public override void Action()
	{
		base.Action();
		
		animStep = EAnimStep.Ready;
		iCurCount = 0;
	}
	
	public override bool Active()
	{
		if (!base.Active()) 
        {
            return false; 
        }

		if (animStep == EAnimStep.Ready)
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(AniName);
			Utility.Game.sharedSB.AppendFormat("-{0}", 1);
			AnimationState anim = Owner.UnitAnim[Utility.Game.sharedSB.ToString()];
			if (anim == null)
			{ return false; }
			
			float fClipLength = anim.length;
			// This uses the same loop-length rule as FuryExplosion: clip length × max(1, iMaxCount
			// / 2).
			float fLoopTime = fClipLength * Mathf.Max(1, iMaxCount / 2);		// 2개정도의 애니메이션으로 실행시킬수 있다.
			Owner.SkillLoopAction(Utility.Game.sharedSB.ToString(), this, fLoopTime);
			Utility.Game.sharedSB.Length = 0;

			animStep = EAnimStep.Looping;
			Owner.unitTarget = null;

            // The owner is tracked with no effect attached. RemoveAllTargets later releases it
            // when the count is reached or when SkillEnd runs.
            AddTarget(Owner, null, EPlayEffectPosition.Feet);
		}
        else if (animStep == EAnimStep.Looping) 
        {
            // A fresh candidate list is built on every call from the area units that pass
            // Owner.IsCanTarget with these flags.
            List<Unit> TargetList = new List<Unit>();
            TargetEnemy = null;
            for (int iv = 0; iv < GC.GetCurrentAreaUnitNum(); ++iv)
            {
                Unit V = GC.GetCurrentAreaUnit(iv);
                if (Owner.IsCanTarget(V, false, true, false, false, false))
                {
                    TargetList.Add(V);
                }
            }

            if (TargetList.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so the index is always
                // a valid position in the list.
                int randomIndex = Random.Range(0, TargetList.Count);
                TargetEnemy = TargetList[randomIndex];
            }
			
			StartCoroutine(DelayAttack());
			
		}
		
		return true;
	}
	
	public override void SkillEnd()
	{
		base.SkillEnd();
		
		animStep = EAnimStep.End;
		Owner.canMove = true;
		Owner.canSearch = true;
        RemoveAllTargets();
	}
	
	IEnumerator DelayAttack()
	{
		yield return null;

        Vector3 vCenterPos = Owner.GetFeetPosition();
        // If no unit qualified, the blast falls back to the owner's own feet.
        if (TargetEnemy != null)
        {
            vCenterPos = TargetEnemy.GetFeetPosition();
        }


        // 스킬 범위 표시
        EPlayEffectPosition pep = EPlayEffectPosition.AttachBone;
        Effect effPrepare = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.SkillRange, Owner, out pep);
        if (effPrepare != null)
        {
            effPrepare.PlayEffectScale(vCenterPos, new Vector3(fAtkRadius, 1.0f, fAtkRadius));
        }

        // 스킬 이펙트
        if (iEffIndex_Skill > 0)
        {
            Effect effSkill = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Skill, Owner.thisGameObject, false);
            if (effSkill != null)
            {
                Vector3 vEffectPos = Owner.GetFeetPosition() + Owner.tr.forward * (Owner.tr.localScale.x * 1.0f);
                effSkill.PlayEffect(vEffectPos);
            }
        }

		// The timing matches FuryExplosion: half the delay, the meteor, the other half, the marker
		// off, then 0.5s, then the damage.
		float fHalfTime = fDelaySeconds * 0.5f;
		yield return new WaitForSeconds(fHalfTime);
		
		// 메테오
        if (iEffIndex_Meteo > 0)
        {
            Effect effMeteo = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Meteo, Owner.thisGameObject, false, false, false);
            if (effMeteo != null)
            {
                effMeteo.PlayEffect(vCenterPos);
            }
        }

		yield return new WaitForSeconds(fHalfTime);
		
		if (effPrepare != null)
		{
			effPrepare.TurnOffEffect(0.0f);
			effPrepare = null;
		}

		yield return new WaitForSeconds(0.5f);
		
		// 범위 공격 
        GC.AttackRadius(Owner, this, vCenterPos, fAtkRadius);
		
		iCurCount++;

        // Reaching the count clears the tracked targets here. SkillEnd clears them as well, so
        // either path releases the owner entry.
        if (iCurCount >= iMaxCount)
        {
            animStep = EAnimStep.End;

            RemoveAllTargets();
        }
	}

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        return true;
    }

    /// <summary>
    /// This returns true for any unit passed in, whatever the skill's state.
    /// </summary>
    public override bool IsInvincible(Unit ut)
    {
        return true;
    }

    /// <summary>
    /// Freezing, paralysis, petrifaction, stun, distract, airborne and oppression all get the same
    /// fraction from Param5, whichever unit is passed.
    /// </summary>
    public override float GetAddResistFreezing_Value(Unit ut)
    { 
        return fResistCC; 
    }

    public override float GetAddResistParalysis_Value(Unit ut)
    { 
        return fResistCC;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistStun_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fResistCC;
    }
}
