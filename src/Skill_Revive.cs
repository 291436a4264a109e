/*
 * Revives one fallen ally after a delay. Action picks the first unit in the current area that
 * IsCanRevive accepts, and proceeds only if one exists. Active then starts a coroutine that plays
 * the revive effect at that ally's feet, waits fDelayTime seconds and revives it with a share of
 * HP. IsUsable reports whether any such unit exists, and GetLookatTarget points the owner at the
 * chosen ally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Player.xls - 2396
// Skill_Revive.
// 여왕 높은 뜻
// ===============

public class Skill_Revive : Skill
{
	CryptoFloat	encryptedHPRate = new CryptoFloat(name_HPRate, 0.0f);
	private static readonly string	name_HPRate = "Skill_Revive_HPRate";
	private float fHPRate
	{
		get	{ return encryptedHPRate.value; }
		set	{ encryptedHPRate.value = value; }
	}
	
	CryptoFloat	encryptedDelayTime = new CryptoFloat(name_DelayTime, 0.0f);
	private static readonly string	name_DelayTime = "Skill_Revive_DelayTime";
	private float fDelayTime
	{
		get	{ return encryptedDelayTime.value; }
		set	{ encryptedDelayTime.value = value; }
	}
	
    Unit TargetAlly;

    /// <summary>
    /// Revive effect index. Param3 replaces it when it parses as an int, and it is precached only
    /// when positive.
    /// </summary>
    int iEffIndex_Revive = 1031;
	System.Collections.IEnumerator enumDelayRevive;

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);

		// Param1 is a percentage, so an evaluated 40 gives a revive rate of 0.4. Param2 is the
		// delay in seconds.
		float fMpRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fHPRate = fMpRate * 0.01f;

		fDelayTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2 , fSkillLevel );
		
		int iEffIndex;
		if (int.TryParse(Res_Skill.Param3, out iEffIndex))
			iEffIndex_Revive = iEffIndex;

		if( iEffIndex_Revive > 0 )
			Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Revive, 1 );
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime_AutoAI = 0.3f;
		TickTime = 0f;
	}
	/// <summary>
	/// A unit qualifies when it is in the owner's area, on the owner's team, dead and not a summon.
	/// This check does not exclude the owner.
	/// </summary>
	private bool IsCanRevive(Unit InTargetAlly)
	{
		return Owner.area == InTargetAlly.area
			&& Owner.GetTeamIndex() == InTargetAlly.GetTeamIndex()
			&& InTargetAlly.isDied
			&& !InTargetAlly.isSummon;
	}
	public override void Action()
	{
		// Reset before the scan so that a choice from an earlier cast is never reused.
		TargetAlly = null;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit( i );

			if (IsCanRevive(ut))
			{
                TargetAlly = ut;
                break;
            }
        }
        // Without a revivable unit, base.Action is skipped and the cast goes no further this time.
        if (TargetAlly == null)
            return;

        base.Action();
    }
	public override Unit GetLookatTarget()
	{
		return TargetAlly;
	}

    public override bool Active()
    {
        if (!base.Active())
            return false;
        // Active fails here instead of starting a coroutine with no target.
        if (TargetAlly == null)
            return false;
		// The coroutine handle is kept in a field so that SkillEnd can drop it.
		enumDelayRevive = DelayRevivie();
		StartCoroutine( enumDelayRevive );
        return true;
    }
	public override void SkillEnd()
	{
		base.SkillEnd();
		enumDelayRevive = null;
	}

    System.Collections.IEnumerator DelayRevivie()
    {
        if (TargetAlly == null)
            yield break;

        var eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Revive, null, false, false, true, 0f, 0f);
        if( eff != null )
            eff.PlayEffect(TargetAlly.GetFeetPosition());
        
        yield return new WaitForSeconds(fDelayTime);

        // TargetAlly is checked again after the wait because a new Action scan can clear it in the
        // meantime.
        if (TargetAlly != null)
            TargetAlly.Revive(fHPRate, null);

        // Clearing afterwards leaves no chosen ally between casts.
        TargetAlly = null;
    }
	public override bool IsUsable()
	{
		if( base.IsUsable() == false )
			return false;

        // Returns true as soon as one qualifying unit is found. An area with none returns false.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit( i );

			if (!IsCanRevive(ut))
                continue;

            return true;
        }
        return false;
    }
}
