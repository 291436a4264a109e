/*
 * Drops a series of delayed area blasts at random points around the owner while it plays a looping
 * animation. Action resets the step to Ready and the blast count to zero. The first successful
 * Active starts the loop animation and switches to Looping. Each later Active in Looping starts a
 * DelayAttack coroutine, which picks a point, shows a range marker and effects, then calls
 * GC.AttackRadius. CalcSkillDamage scales each hit. The step becomes End when the completed blasts
 * reach the max count or when SkillEnd runs.
 */
using UnityEngine;
using System.Collections;


public class Skill_FuryExplosion : Skill
{
	/// <summary>
	/// Ready moves to Looping on the first successful Active. Looping moves to End when the count
	/// is reached or when SkillEnd runs.
	/// </summary>
	enum EAnimStep
	{
		Ready,
		Looping,
		End,
	}
	EAnimStep		animStep;

    protected CryptoFloat encryptedDelaySeconds = new CryptoFloat("FuryExplosion_DelaySeconds", 0.0f);
    protected float fDelaySeconds
    {
        get { return encryptedDelaySeconds.value; }
        set { encryptedDelaySeconds.value = value; }
    }

    /// <summary>
    /// The counts are stored as floats, and the int properties truncate them on read.
    /// </summary>
    protected CryptoFloat encryptedCurCount = new CryptoFloat("FuryExplosion_CurCount", 0.0f);
    protected int iCurCount
    {
        get { return (int)encryptedCurCount.value; }
        set { encryptedCurCount.value = value; }
    }

    protected CryptoFloat encryptedMaxCount = new CryptoFloat("FuryExplosion_MaxCount", 0.0f);
    protected int iMaxCount
    {
		get { return (int)encryptedMaxCount.value; }
        set { encryptedMaxCount.value = value; }
    }

    protected CryptoFloat encryptedSpawnRadius = new CryptoFloat("FuryExplosion_SpawnRadius", 0.0f);
    protected float fSpawnRadius
    {
        get { return encryptedSpawnRadius.value; }
        set { encryptedSpawnRadius.value = value; }
    }

    protected CryptoFloat encryptedAtkRadius = new CryptoFloat("FuryExplosion_AtkRadius", 0.0f);
    protected float fAtkRadius
    {
        get { return encryptedAtkRadius.value; }
        set { encryptedAtkRadius.value = value; }
    }

    protected CryptoFloat encryptedDamageRate = new CryptoFloat("FuryExplosion_DamageRate", 0.0f);
    protected float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    /// <summary>
    /// These default effect ids are replaced only when Param6 or Param7 parses as an integer. An id
    /// of zero or less skips that effect.
    /// </summary>
    int iEffIndex_Skill = 4076;
    int iEffIndex_Meteo = 4077;	// 메테오

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage and becomes a multiplier. Param3 is truncated by the int cast;
        // for example, 4.7 becomes 4.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDelaySeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fSpawnRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        fAtkRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);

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
        // These are set after base.Init, so they replace any values base.Init assigned.
        TickTime_AutoAI = 0.3f;
	}
	
	public override void Action()
	{
		base.Action();
		
		// Resetting here lets each new cast start again from the animation step.
		animStep = EAnimStep.Ready;
		iCurCount = 0;
	}
	
	public override bool Active()
	{
		if (!base.Active()) { return false; }
		
		if (animStep == EAnimStep.Ready)
		{
			// This builds "<AniName>-1" in the shared StringBuilder. It is cleared before use and
			// again afterwards because other code uses the same buffer.
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append(AniName);
			Utility.Game.sharedSB.AppendFormat("-{0}", 1);
			AnimationState anim = Owner.UnitAnim[Utility.Game.sharedSB.ToString()];
			// If the clip is missing, Active fails and the step stays at Ready.
			if (anim == null)
			{ return false; }
			
			float fClipLength = anim.length;
			// The loop lasts the clip length × max(1, iMaxCount / 2), using integer division. For
			// example, a 1.2s clip with iMaxCount 5 gives 5 / 2 = 2, so 2.4s. With iMaxCount 1,
			// the max(1, 0) keeps it at 1.2s.
			float fLoopTime = fClipLength * Mathf.Max(1, iMaxCount / 2);		// 2개정도의 애니메이션으로 실행시킬수 있다.
			Owner.SkillLoopAction(Utility.Game.sharedSB.ToString(), this, fLoopTime);
			Utility.Game.sharedSB.Length = 0;

			animStep = EAnimStep.Looping;
			Owner.unitTarget = null;
			
		} else if (animStep == EAnimStep.Looping) {
			
			// Each Active in Looping starts its own coroutine, so several blasts can be pending at
			// once. The count only rises as each coroutine finishes.
			StartCoroutine(DelayAttack());
			
		}
		
		// Active returns true in the End step as well, even though it does nothing there.
		return true;
	}
	
	public override void SkillEnd()
	{
		base.SkillEnd();
		
		// This also gives the owner back movement and searching. Coroutines that are already
		// running are not stopped.
		animStep = EAnimStep.End;
		Owner.canMove = true;
		Owner.canSearch = true;
	}
	
	IEnumerator DelayAttack()
	{
		yield return null;

        Vector3 vCenterPos = Vector3.zero;
		float fMinSpawnRadius = Owner.GetRadius();
		float fMaxSpawnRadius = fMinSpawnRadius + fSpawnRadius;
		// The radius is drawn between the owner's radius and the owner's radius plus the spawn
		// radius, working in thousandths. For example, owner radius 0.5 and spawn 2 give a value
		// in [500, 2500], which ×0.001 becomes 0.5 to 2.5.
		float fCurRadius = UnityEngine.Random.Range(fMinSpawnRadius * 1000.0f, fMaxSpawnRadius* 1000.0f);
		fCurRadius *= 0.001f;
		vCenterPos = Owner.GetFeetPosition();
		// A random angle places the point on the XZ plane around the owner's feet, leaving Y
		// unchanged.
		float fCurAngle = UnityEngine.Random.Range(0.0f, 360.0f);
		float fRadian = Mathf.Deg2Rad * fCurAngle;
		vCenterPos.x += Mathf.Cos(fRadian) * fCurRadius;
		vCenterPos.z += Mathf.Sin(fRadian) * fCurRadius;

        BoxCollider boxColider = null;
        if (GC.currentTrigger != null)
        {
            boxColider = GC.currentTrigger.GetComponent<BoxCollider>();
        }

        // If the current trigger has a BoxCollider, the point is pulled onto its bounds so the
        // blast stays inside that box.
        if (boxColider != null)
        {
            vCenterPos = boxColider.ClosestPointOnBounds(vCenterPos);
        }
		
		// 스킬 범위 표시
        EPlayEffectPosition pep = EPlayEffectPosition.AttachBone;
        Effect effPrepare = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.SkillRange, Owner, out pep);
        if (effPrepare != null)
        {
            // The range marker is scaled on X and Z by the attack radius at the blast point.
            effPrepare.PlayEffectScale(vCenterPos, new Vector3(fAtkRadius, 1.0f, fAtkRadius));
        }

        // 스킬 이펙트
        if (iEffIndex_Skill > 0)
        {
            Effect effSkill = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Skill, Owner.thisGameObject, false);
            if (effSkill != null)
            {
                // The skill effect is placed in front of the owner's feet, offset by the owner's X
                // scale along its forward direction.
                Vector3 vEffectPos = Owner.GetFeetPosition() + Owner.tr.forward * (Owner.tr.localScale.x * 1.0f);
                effSkill.PlayEffect(vEffectPos);
            }
        }

		// The delay is split in half. For example, with a delay of 2 and after the first frame,
		// the meteor plays at 1s, the marker turns off at 2s and the damage lands at 2.5s.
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
		
		// The count rises only after the damage is applied. When iMaxCount is 0 or 1, the first
		// completed blast sets End.
		iCurCount++;
		if (iCurCount >= iMaxCount)
		{
			animStep = EAnimStep.End;
		}
	}

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // The incoming damage is multiplied by the rate returned from
        // GetSkillDamageRate_AddedProperty for this victim, which also fills iStep. The method
        // always returns true.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);
        return true;
    }
}
