/*
 * Applies a timed debuff to every unit the owner can target whenever a unit on the owner's team
 * dies, and keeps the owner itself as a target that Tick never expires. StartSkill registers
 * DiedCallback with the game controller and DisableSkill removes it again. Each qualifying death
 * adds targets, and Tick drops any non-owner target once fForSeconds have passed since it was
 * added. The attack, defence and attack-speed getters return the configured rates for every unit
 * except the owner. The max-HP rate is per unit: it is recorded in UnitMap when a unit enters and
 * cleared when it leaves. Precaching and effect choice both pick one effect by the same priority:
 * attack, defence, max HP, attack speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Skill_DebuffByAllydied : Skill
{
    protected float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    private static readonly string name_ForSeconds = "Skill_DebuffByAllydied_FS";
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);

    protected float fAttackPowerRate { get { return encryptedAttackPowerRate.value; } set { encryptedAttackPowerRate.value = value; } }
	private static readonly string name_DecAttackPowerRate = "Skill_DebuffByAllydied_APR";
	private CryptoFloat encryptedAttackPowerRate = new CryptoFloat(name_DecAttackPowerRate, 0.0f);

    protected float fDefRate { get { return encryptedDefRate.value; } set { encryptedDefRate.value = value; } }
    private static readonly string name_DecDefRate = "Skill_DebuffByAllydied_DR";
    private CryptoFloat encryptedDefRate = new CryptoFloat(name_DecDefRate, 0.0f);

    protected float fMaxHPRate { get { return encryptedMaxHPRate.value; } set { encryptedMaxHPRate.value = value; } }
    private static readonly string name_DecMaxHPRate = "Skill_DebuffByAllydied_MHPR";
    private CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_DecMaxHPRate, 0.0f);

    protected float fAttackSpeedRate { get { return encryptedAttackSpeedRate.value; } set { encryptedAttackSpeedRate.value = value; } }
    private static readonly string name_DecAttackSpeedRate = "Skill_DebuffByAllydied_ASR";
    private CryptoFloat encryptedAttackSpeedRate = new CryptoFloat(name_DecAttackSpeedRate, 0.0f);

    private float fMaxDecHPValue { get { return encryptedMaxDecHPValue.value; } set { encryptedMaxDecHPValue.value = value; } }
	private static readonly string name_MaxDecHPValue = "Skill_DebuffByAllydied_MaxDecHPValue";
	private CryptoFloat encryptedMaxDecHPValue = new CryptoFloat(name_MaxDecHPValue, 0.0f);

	/// <summary>
	/// Holds, for each affected unit, the rate that ChangeLimitMaxHP reported through its out
	/// parameter; GetAddMaxHP_Rating reads it and LeaveUnit erases it.
	/// </summary>
	private Dictionary<Unit, float> UnitMap = new Dictionary<Unit, float>();

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
        // Params 2 to 5 are percentages turned into negative fractions, so 20 becomes -0.2. Only a
        // result below zero counts as active in the effect choice and in the max-HP handling of
        // EnterUnit and LeaveUnit.
        fAttackPowerRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * -0.01f;
        fDefRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)) * -0.01f;
        fMaxHPRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)) * -0.01f;
        fAttackSpeedRate = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel)) * -0.01f;
        // Param6 is kept unscaled and passed with fMaxHPRate to ChangeLimitMaxHP.
        fMaxDecHPValue = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel));

		// Only the first negative rate in this order has its effect precached, matching the order
		// TurnOnEffect uses to choose what to play.
		if(fAttackPowerRate < 0.0f)
		{
			Singleton<EffectPool>.instance.ForcePrecache(1501, 2);
		}
		else if(fDefRate < 0.0f)
		{
			Singleton<EffectPool>.instance.ForcePrecache(1505, 2);
		}
		else if(fMaxHPRate < 0.0f)
		{
			Singleton<EffectPool>.instance.ForcePrecache(1507, 2);
		}
		else if(fAttackSpeedRate < 0.0f)
		{
			Singleton<EffectPool>.instance.ForcePrecache(1503, 2);
		}
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// Tick runs every 0.3 seconds to expire timed targets.
		TickTime = 0.3f;
		TickTime_AutoAI = 0.0f;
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
		// Tick skips the owner when expiring targets, so this entry stays while the skill runs.
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);

		// Deaths are only seen after the skill has started, and DisableSkill has to remove this
		// handler.
		GC.UnitDiedCallbacks += DiedCallback;
	}

	public override void DisableSkill()
	{
		// The bIsDisable check keeps the handler from being removed after the skill is already
		// disabled; it runs before base.DisableSkill.
		if (bIsDisable == false)
		{
			GC.UnitDiedCallbacks -= DiedCallback;
		}

		base.DisableSkill();
	}

	public override bool IsSkillAttack()
	{
		return false;
	}



	public override float GetAddAttackPower_Rating(Unit ut)
    {
        // The owner's own entry returns 0, so only other units get the attack, defence and
        // attack-speed penalties.
        if (ut != Owner)
            return fAttackPowerRate;
        return 0.0f;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        if (ut != Owner)
            return fDefRate;
        return 0.0f;
    }

    public override float GetAddMaxHP_Rating(Unit ut)
    {
        // Units without an entry, including the owner, get 0.
        if (UnitMap.ContainsKey(ut))
            return UnitMap[ut];

        return 0.0f;
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (ut != Owner)
            return fAttackSpeedRate;
        return 0.0f;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut))
            return false;

        // The owner is skipped. For other units with an active HP penalty, ChangeLimitMaxHP
        // applies fMaxHPRate and fMaxDecHPValue and reports the resulting rate through num.
        if (Owner != ut && fMaxHPRate < 0.0f)
        {
            float num = 0.0f;
            ut.ChangeLimitMaxHP(out num, fMaxHPRate, fMaxDecHPValue);

            // Removing first stops Dictionary.Add from throwing when a unit enters again while it
            // still has an entry.
            if (UnitMap.ContainsKey(ut))
                UnitMap.Remove(ut);

            UnitMap.Add(ut, num);
        }
        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // Max HP is recalculated for the leaving unit, and its UnitMap entry is dropped so
        // GetAddMaxHP_Rating returns 0 for it from then on.
        if (fMaxHPRate < 0.0f)
            ut.ChangeMaxHP();

        if (UnitMap.ContainsKey(ut))
            UnitMap.Remove(ut);
    }
	
    public override bool IsShowBuffIcon(Unit ut)
    {
        if (Owner != ut)
            return base.IsShowBuffIcon(ut);
        return false;
    }

    protected override void Tick()
    {
        // After a successful RemoveTarget, i is not advanced, so the entry now at i is checked
        // next.
        int i = 0;
        while(i<Targets.Count)
        {
            // Example: a target added at time 10 with fForSeconds 5 is removed on the first tick
            // after time 15.
            if (Owner != Targets[i].Target && Targets[i].StartTime + fForSeconds < UnityEngine.Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            i++;
        }
    }

	void DiedCallback(Unit ut)
	{
		// Nothing happens when the owner itself dies or once the owner is dead.
		if((Owner == ut) || (Owner.isDied == true))
		{
			return;
		}

		// モンスター召喚物を除外
		if((ut.isSummon == true) && (ut.isFirend == false))
		{
			return;
		}

		// Only deaths on the owner's own team trigger the debuff.
		if(Owner.GetTeamIndex() != ut.GetTeamIndex())
		{
			return;
		}

		// Every unit in the current area that the owner can target is added, and the visual plays
		// only when AddTarget reports success.
		for(int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit cur = GC.GetCurrentAreaUnit(i);
			if(Owner.IsCanTarget(cur, false, true, false, true, false))
			{
				if(AddTarget(cur, null, EPlayEffectPosition.Feet, true, false))
				{
					TurnOnEffect(cur);
				}
			}
		}
	}

	void TurnOnEffect(Unit ut)
	{
		// Stays 0 when no rate is negative; the chain below mirrors the precache order in
		// SetParameters.
		EffectNumber.eFX eff = (EffectNumber.eFX)0;

		if(fAttackPowerRate < 0.0f)
		{
			eff = EffectNumber.eFX.DebuffAttack;
		}
		else if(fDefRate < 0.0f)
		{
			eff = EffectNumber.eFX.DebuffDef;
		}
		else if(fMaxHPRate < 0.0f)
		{
			eff = EffectNumber.eFX.DebuffHP;
		}
		else if(fAttackSpeedRate < 0.0f)
		{
			eff = EffectNumber.eFX.DebuffAttackSpeed;
		}


		EPlayEffectPosition pos = EPlayEffectPosition.AttachBone;
		// CreateEffect sets pos through its out parameter, replacing the AttachBone default.
		Effect p = Singleton<EffectPool>.instance.CreateEffect(eff, ut, out pos);
		if (p != null)
		{
			p.PlayEffect(ut, pos);
		}

	}
}
