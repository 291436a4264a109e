/*
 * A healing aura: each Tick, units near the owner's feet that pass IsCanTarget with true are added
 * as targets and units that no longer do are removed. Every fTickSeconds each target is healed by
 * fRate of its maximum HP, and a heal effect plays on it. StartSkill adds the owner as a target,
 * and IsUsable and IsUsableAI always return true.
 */
using UnityEngine;

public class Skill_WideAutoRecovery : Skill {

    static readonly string name_Radius = "Skill_WideAutoRecovery_Radius";
    static readonly string name_TickSeconds = "Skill_WideAutoRecovery_TS";
    static readonly string name_Rate       = "Skill_WideAutoRecovery_Rate";

    // Base on Param1
    CryptoFloat encryptedRadius = new CryptoFloat( name_Radius, 0.0f );
    float fRadius { 
        get { return encryptedRadius.value; } 
        set { encryptedRadius.value = value; } 
    }

    // Base on Param2
    CryptoFloat encryptedTickSeconds = new CryptoFloat( name_TickSeconds, 0.0f );
    float fTickSeconds {
        get { return encryptedTickSeconds.value; } 
        set { encryptedTickSeconds.value = value; } 
    }

    // Base on Param3
    CryptoFloat encryptedRate = new CryptoFloat( name_Rate, 0.0f );
    float fRate 
    {
        get { return encryptedRate.value; }
        set { encryptedRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fRadius         = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel*1.0f));
        fTickSeconds    = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel*1.0f));
        // Param3 is a percentage of maximum HP: 5 gives 0.05.
        fRate           = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel*1.0f))*0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC , float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime_AutoAI         = 0.0f;
        TickTime                = 0.3f;
    }

    protected override void StartSkill()
    {
        base.StartSkill();
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true);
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

    protected override void Tick()
    {
        // On the owner's death all targets are removed and nothing is healed.
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        double dHealAmount  = 0.0f;

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            var e = FindTarget(ut);

            // Membership is refreshed on every tick: an in-range unit not yet listed is added, and
            // a listed unit that has left the radius is removed.
            if( Owner.IsCanTarget(ut, true) && ut.IsInRadius(Owner.GetFeetPosition(), fRadius))
            {
                if( e == null) {
                    AddTarget( ut, null, Skill.EPlayEffectPosition.Feet );
                }
            } 
            else 
            {
                // 타겟은 갱신이 된다. 
                if( e != null ) {
                    RemoveTarget( ut );
                }
            }
        }

        for (int i = 0; i < Targets.Count; ++i )
        {
            // The wait per target is fTickSeconds, counted from the target's own TickTime.
            if (Targets[i].TickTime + fTickSeconds < Time.time )
            {
                // TickTime moves forward by a full interval, so heals keep a steady rhythm even
                // when a tick runs late.
                Targets[i].TickTime += fTickSeconds;
                // Heals a share of the target's maximum HP: 0.05 of 2000 gives 100.
                dHealAmount          = Targets[i].Target.GetMaxHP() * fRate;
                
                // A zero heal skips the heal and its effect, but TickTime has already moved
                // forward.
                if (dHealAmount <= 0.0f)
                    continue;

                GC.Heal(Owner, Targets[i].Target, dHealAmount, this);
                Skill.EPlayEffectPosition pos;
                Effect fx = EffectPool.instance.CreateEffect(EffectNumber.eFX.Heal, Targets[i].Target, out pos);

                if (fx != null)
                {
                    fx.PlayEffect(Targets[i].Target, pos);
                }
            }
        }
    }
}
