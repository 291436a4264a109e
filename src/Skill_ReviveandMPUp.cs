/*
 * Revives one fallen ally other than the owner after a delay, then sets its mana to a share of its
 * maximum. Action chooses the first qualifying unit, and Active hands it to ReviveCallback.
 * ReviveCallback rechecks owner and team before starting the delayed coroutine. The coroutine
 * plays the revive effect, waits, revives with a share of HP and then sets mana. IsUsable uses the
 * same selection as Action, so it returns true only when such an ally exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

//Ally이 죽은 좌표에서 MP가 회복되는 기술을 사용

public class Skill_ReviveandMPUp : Skill
{
    /// <summary>
    /// A plain float, set only when Param3 parses as an invariant-culture number. An unparsable
    /// value keeps the prior delay, which starts at 0.
    /// </summary>
    private float fDelayTime;

    Unit TargetAlly; 
	
	CryptoFloat	encryptedRHPRate = new CryptoFloat(name_RHPRate, 0f);
	private static readonly string	name_RHPRate = "ReviveandMPUp_RecoveryHPRate";
	float fRecoveryHPRate{
		get	{ return encryptedRHPRate.value; }
		set	{ encryptedRHPRate.value = value; }
	}
	
	CryptoFloat	encryptedRMPRate = new CryptoFloat(name_RMPRate, 0f);
	private static readonly string	name_RMPRate = "ReviveandMPUp_RecoveryMPRate";
	float fRecoveryMPRate{
		get	{ return encryptedRMPRate.value; }
		set	{ encryptedRMPRate.value = value; }
	}
	
    int iEffIndex_Revive = 1031;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Both rates are percentages. Example: Param1 evaluating to 50 revives at a rate of 0.5,
		// and Param2 evaluating to 30 sets mana to 30% of max.
		fRecoveryHPRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
		fRecoveryMPRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;

        float fTmp;
        // Invariant culture makes the dot the decimal separator whatever the device locale, so
        // "1.5" parses the same way everywhere.
        if (float.TryParse(Res_Skill.Param3, NumberStyles.Float, CultureInfo.InvariantCulture, out fTmp))
            fDelayTime = fTmp;
		
		int iEffIndex;
		if (int.TryParse(Res_Skill.Param4, out iEffIndex))
			iEffIndex_Revive = iEffIndex;

		if( iEffIndex_Revive > 0 )
            Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Revive, 1 );
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
        TickTime_AutoAI = 0.3f;
    }
    public override void Action()
    {
        TargetAlly = null;
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
			Unit ut = GC.GetCurrentAreaUnit( i);

			if (!IsCanRevive(ut))
                continue;

            
            // The owner is skipped even when it is itself dead, on its own team and in its own
            // area, because IsCanRevive does not exclude it.
            if (ut == Owner )
                continue;

            TargetAlly = ut;
            break;
        }

        if (TargetAlly == null)
            return;

        base.Action();
    }
	private bool IsCanRevive(Unit InTargetAlly)
	{
		return Owner.area == InTargetAlly.area
			&& Owner.GetTeamIndex() == InTargetAlly.GetTeamIndex()
			&& InTargetAlly.isDied
			&& !InTargetAlly.isSummon;
	}
	public override bool IsUsable()
	{
		if( base.IsUsable() == false )
			return false;

		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit( i );

			// The owner exclusion here matches Action, so IsUsable and Action agree on whether a
			// target exists.
			if (ut == Owner)
                continue;

			if (!IsCanRevive(ut))
				continue;

			return true;
		}
		return false;
	}
    public override bool Active()
    {
        if (!base.Active())
            return false;
        if (TargetAlly == null)
            return false;

        // ReviveCallback repeats the owner and team checks, which Action's selection already
        // satisfies.
        ReviveCallback(TargetAlly);
        return true;
    }
	public override Unit GetLookatTarget()
	{
		return TargetAlly;
	}

    private void ReviveCallback(Unit ut)
    {
        if (Owner == ut)
            return;

        if (Owner.GetTeamIndex() != ut.GetTeamIndex())
            return;
        TargetAlly = ut;
        // No handle is kept for this coroutine.
        StartCoroutine(DelayRevivie());
    }

    IEnumerator DelayRevivie()
    {
        var eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Revive, null, false, false, true, 0f, 0f);
        if( eff != null )
            eff.PlayEffect(TargetAlly.GetFeetPosition());
        
        yield return new WaitForSeconds(fDelayTime);

        // If a new Action scan cleared TargetAlly during the wait, neither the revive nor the mana
        // change happens.
        if (TargetAlly != null)
        {
            TargetAlly.Revive(fRecoveryHPRate, null);
            // Mana is set after Revive, so this value replaces whatever mana the unit has after
            // reviving. Example: max mana 200 at a rate of 0.3 sets 60.
            TargetAlly.SetMana(TargetAlly.GetMaxMana() * fRecoveryMPRate);
            TargetAlly = null;
        }
    }
}
