/*
 * Mana recovery for several units at once. On activation, every targetable unit whose max mana is
 * at least fMaxManaOver is collected and sorted so the emptiest come first. The first iMaxCount
 * units are then restored either through a projectile that calls back on hit or, with no bullet
 * resource, at once. The callback adds either a percent of the target's max mana or a flat amount,
 * and plays an effect on the target.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class Skill_ManaRecovery : Skill
{
    static readonly string name_MaxCount = "ManaRecovery_MaxCount";
    static readonly string name_IncValue = "ManaRecovery_IncValue";

    CryptoFloat encryptedMaxCount = new CryptoFloat(name_MaxCount, 0);
    protected int iMaxCount
    {
        // The stored value is a float truncated to int on read. Param1 evaluating to 2.7 gives 2
        // targets.
        get { return (int)encryptedMaxCount.value; }
        set { encryptedMaxCount.value = value; }
    }
    CryptoFloat encryptedIncValue = new CryptoFloat(name_IncValue, 0);
    protected float fAddValue
    {
        get { return encryptedIncValue.value; }
        set { encryptedIncValue.value = value; }
    }

    int iEffectIndex = 0;

    /// <summary>
    /// Param2, read with int.Parse. A value of 1 selects percent of max mana. Any other value
    /// selects a flat amount.
    /// </summary>
    int iRecoveryType = 0;

    /// <summary>
    /// Units with max mana below this value are not considered. This also keeps units with zero max
    /// mana out of the ratio sort while the threshold is positive.
    /// </summary>
    float fMaxManaOver = 50.0f;
    
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        iMaxCount = (int)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        iRecoveryType = int.Parse(Res_Skill.Param2);
        fAddValue = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        fMaxManaOver = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
		{
			int i;
			if (int.TryParse(Res_Skill.Param5, out i))
			{
				iEffectIndex = i;
			}
		}
	}
    
    public override bool Active()
    {
        if (false == base.Active())
            return false;
        
        List<Unit> targets = new List<Unit>();
        for (int loop = 0; loop < GC.GetCurrentAreaUnitNum(); ++loop)
        {
            Unit target = GC.GetCurrentAreaUnit(loop);
            if (false == Owner.IsCanTarget(target, true, true, false, true, true))
                continue;

            if (fMaxManaOver > target.GetMaxMana())
                continue;

            targets.Add(target);
        }

        // The sort order is set by CompareLowManaRate, so the lowest current-to-max ratios are at
        // the front of the list.
        targets.Sort(CompareLowManaRate);

        // Caps the count at the number of candidates. For example, 3 allowed with 2 candidates
        // restores 2 units.
        int cnt = Mathf.Min(iMaxCount, targets.Count);
        for (int loop = 0; loop < cnt; ++loop)
        {
            Unit target = targets[loop];
            // A positive bullet id defers the restore until the projectile reports back to
            // Projectile_Callback. Otherwise the restore happens within this call.
            if (0 < Res_Skill.BulletResID)
            {
                Projectile bullet = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
                bullet.Play(Owner, target, Owner.GetSkillEventBoneLocation(), this, Projectile.EDamageType.Callback, 0.0f, 0.0f, 1.0f, new Projectile.Callback(Projectile_Callback));
            }
            else
            {
                Projectile_Callback(Owner, target);
            }
        }
        targets.Clear();

        return true;
    }
    void Projectile_Callback(Unit Healer, Unit ManaTarget)
    {
        float fRate = 0.0f;
        if (1 == iRecoveryType)
        {
            // Percent mode: with a max mana of 200 and fAddValue of 15, the target gains 30.
            fRate = ManaTarget.GetMaxMana() * (fAddValue*0.01f);
        }
        else
        {
            fRate = fAddValue;
        }

		ManaTarget.AddMana(fRate, this);

		Effect Eff = Singleton<EffectPool>.instance.GetEffect(iEffectIndex, ManaTarget.thisGameObject);
		if(null != Eff)
		{
			Eff.PlayEffect(ManaTarget.GetCenterPosition());
		}
	}

    /// <summary>
    /// Orders units by ascending mana ratio. On equal ratios, the unit with the larger max mana
    /// comes first. For example, 20/100 (0.2) sorts before 50/100 (0.5), and between 10/50 and
    /// 20/100 the 100-max unit goes first.
    /// </summary>
    static int CompareLowManaRate(Unit ut1, Unit ut2)
    {
        float fSort1 = ut1.GetMana() / ut1.GetMaxMana();
        float fSort2 = ut2.GetMana() / ut2.GetMaxMana();
        if (fSort1 < fSort2) return -1;
        if (fSort2 < fSort1) return 1;

        fSort1 = ut1.GetMaxMana();
        fSort2 = ut2.GetMaxMana();
        if (fSort1 > fSort2) return -1;
        if (fSort2 > fSort1) return 1;

        return 0;
    }
 

}
