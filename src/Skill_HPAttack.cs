/*
 * Strikes the enemy with the lowest HP rate. Action picks that unit through
 * GC.FindTarget_LowestHPRate, stores it in TargetEnemy and marks it with an effect. Active then
 * fires the resource's bullet at it, or attacks it directly, and clears the stored target.
 * CalcSkillDamage scales the hit and plays a hit effect, and SkillEnd removes the mark.
 */
using UnityEngine;
using Utility;
public class Skill_HPAttack : Skill
{
    private Unit TargetEnemy;
    private Effect effMark;
    private int iEffIndex_Damage;
    private int iEffIndex_Mark;
    private static readonly string name_DamageRate = "HPAttack_DamageRate";
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters( fSkillLevel );
        // Param1 is a percentage, so 150 becomes a multiplier of 1.5.
        fDamageRate         = (float)Utility.MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;   // (마법력x150%+50%)
        int iParam          = 0;
        // Params 2 and 3 are effect indexes. If one fails to parse, its index keeps its previous
        // value, 0 at first, and an index of zero means that effect is never precached or played.
        if (int.TryParse(Res_Skill.Param2, out iParam))
        {
            iEffIndex_Mark = iParam;
        }
        if (iEffIndex_Mark > 0)
        {
            PrecacheEffect(iEffIndex_Mark, 1);
        }
        if (int.TryParse(Res_Skill.Param3, out iParam))
        {
            iEffIndex_Damage = iParam;
        }
        if (iEffIndex_Damage > 0)
        {
            PrecacheEffect(iEffIndex_Damage, 1);
        }
    }

    public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
    {
        base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
        TickTime            = 0f;
        TickTime_AutoAI     = 0.3f;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
        {
            return false;
        }

        // Usable only while at least one unit in the area is targetable by the owner.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(ut, false, true, false, true, false))
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
        {
            return false;
        }

        return Math.IsInRandom(0.9f, 1f);
    }

    /// <summary>
    /// 스킬 시전시 액션에 의해서 호출됨.
    /// </summary>
    public override void Action()
    {
        Unit Target =  GC.FindTarget_LowestHPRate(Owner, false, true, false);
        if( Target == null )
        {
            return;
        }
        TargetEnemy = Target;
        // A mark from an earlier cast is turned off before a new one is attached.
        if (effMark != null)
        {
            effMark.TurnOffEffect(0f, false);
        }
        if (iEffIndex_Mark > 0 )
        {
            effMark = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Mark, TargetEnemy.thisGameObject, true, false, true, 0f, 0f);
            if( effMark != null )
            {
                effMark.PlayEffect( TargetEnemy.GetBip001Position() );
            }
        }
        // base.Action runs only once a target exists; without one, Active later returns false
        // because TargetEnemy is null.
        base.Action();
    }

    /// <summary>
    /// 스킬 발동시에 ActionSkill 에 의해서 호출됨.
    /// </summary>
    public override bool Active()
    {
        if( !base.Active() )
        {
            return false;
        }

        if (TargetEnemy == null)
        {
            return false;
        }
        // A positive BulletResID sends a projectile; otherwise GC.Attack hits at once.
        if (Res_Skill.BulletResID > 0)
        {
            Projectile p1 = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
            p1.Play( Owner, TargetEnemy, Owner.GetSkillEventBoneLocation( 0 ), this, Projectile.EDamageType.NormalDamage, 0f, 0f, 1f, null, 0f );
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this, 1f);
        }
        // Cleared so that an Active without a fresh Action returns false.
        TargetEnemy = null;

        return true;
    }

    /// <summary>
    /// SKILL_END 로 최종 skill state 로 넘어갈때 마무리용
    /// </summary>
    public override void SkillEnd()
    {
        base.SkillEnd();
        if (effMark != null)
        {
            effMark.TurnOffEffect( 0f, false );
            effMark = null;
        }
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
    {
        // With fDamageRate 1.5, a 200 damage hit becomes 300 before any adjustment made by
        // GetSkillDamageRate_AddedProperty.
        fDamage *= GetSkillDamageRate_AddedProperty( Victim, fDamageRate, out iStep );
        if (iEffIndex_Damage > 0)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0f, 0f);
            if (eff != null)
            {
                eff.PlayEffect( Victim.GetBip001Position() );
            }
        }
        return true;
    }
}
