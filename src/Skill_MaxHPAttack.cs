using UnityEngine;
using Utility;

/// <summary>
/// Single-target attack against the unit chosen by GC.GetUnit_LowMaxHP. Action picks and faces the
/// target, Active sends the attack, and CalcSkillDamage scales the hit by fDamageRate, plays a hit
/// effect and clears the chosen target. IsUsable also requires at least one unit the owner can
/// target, and the AI check adds a random gate.
/// </summary>
public class Skill_MaxHPAttack : Skill
{
    static readonly string name_DamageRate = "Skill_MaxHPAttack_DamageRate";

    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

    /// <summary>
    /// Hit effect id. The default is kept when Param2 does not parse, and a value of 0 or less
    /// skips precaching.
    /// </summary>
    int iEffIndex_Dmg = 2036;

    Unit TargetEnemy;
    
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percent: 150 gives a 1.5 multiplier, before GetSkillDamageRate_AddedProperty
        // adjusts it for the victim.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        int i;
        if(int.TryParse(Res_Skill.Param2, out i))
        {
            iEffIndex_Dmg = i;
        }

        if (0 < iEffIndex_Dmg)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Dmg, 1);
    }

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.0f;
        TickTime_AutoAI = 0.3f;
	}

    public override bool IsUsable()
    {
        if (false == base.IsUsable())
            return false;
        
        for (int loop = 0; loop < GC.GetCurrentAreaUnitNum(); ++loop)
        {
            Unit target = GC.GetCurrentAreaUnit(loop);
            if (Owner.IsCanTarget(target, false, true, false, true))
                return true;
        }
        return false;
    }

    public override bool IsUsableAI()
    {
        if (false == base.IsUsableAI())
            return false;

        return Utility.Math.IsInRandom(0.9f, 1f);
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool Active()
    {
        if (false == base.Active())
            return false;

        if (null == TargetEnemy)
            return false;

        GC.Attack(Owner, TargetEnemy, this);
        return true;
    }

    /// <summary>
    /// The target is picked before base.Action runs. If no unit is returned or the chosen unit is
    /// dead, the base action is skipped and TargetEnemy stays null, so Active later returns false.
    /// </summary>
    public override void Action()
    {
        Unit unit = GC.GetUnit_LowMaxHP(Owner, false, true);
        TargetEnemy = unit;
        if (null == TargetEnemy)
            return;

        if (true == TargetEnemy.isDied)
        {
            TargetEnemy = null;
            return;
        }
        
        base.Action();
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        Effect Eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Dmg, Victim.thisGameObject, true, false, true, 0f, 0f);
        if (null != Eff)
        {
            Eff.PlayEffect(Victim.GetBip001Position());
        }

        // Clearing the target here means a second Active before the next Action finds no target
        // and returns false.
        TargetEnemy = null;
        return true;
    }
}
