/*
 * Periodically heals every unit the owner can target in the current area, each by a share of its
 * own max HP. The owner is added as its own target, and that entry's TickTime serves as the heal
 * clock. StartBattleState resets the clock when the battle begins. Tick runs a heal round each
 * time fTickSeconds has passed, then moves the clock forward by exactly fTickSeconds.
 */
using UnityEngine;

public class Skill_Autohealingall : Skill
{   
    static readonly string name_TickSeconds = "Skill_Autohealingall_TS";
    static readonly string name_Rate = "Skill_Autohealingall_Rate";
    CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0);
    CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0);

    protected float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
    protected float fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a period in seconds and is used as evaluated. Param2 is a percentage of max
        // HP, so 5 gives 0.05.
        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.3f;
        TickTime_AutoAI = 0;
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
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override void StartBattleState(GameController.BattleState State)
    {
        if (State == GameController.BattleState.BattleBegin)
        {
            // Resetting the clock here makes the first heal come fTickSeconds after the battle
            // begins rather than after the skill started.
            TargetElement te = FindTarget(Owner);
            if(te != null)
                te.TickTime = Time.time;
        }
    }

    protected override void Tick()
    {
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; i++)
        {
            // Example: with TickTime 10 and fTickSeconds 3, a round fires once Time.time exceeds
            // 13 and TickTime becomes 13. The next round comes after 16, because the clock
            // advances by the period instead of jumping to the current time.
            if (Targets[i].TickTime + fTickSeconds < Time.time)
            {
                for (int j = 0; j < GC.GetCurrentAreaUnitNum(); j++)
                {
                    Unit ut = GC.GetCurrentAreaUnit(j);

                    // IsCanTarget decides which area units receive the heal.
                    if (Owner.IsCanTarget(ut) == false)
                        continue;

                    double healValue = ut.GetMaxHP() * fRate;
                    // A zero heal is never sent to Heal, and the heal effect plays only when Heal
                    // reports success.
                    if (healValue > 0 && GC.Heal(Owner, ut, healValue, this))
                    {                       
                        EPlayEffectPosition Position;
                        Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, ut, out Position);
                        if (eff != null)
                        {
                            eff.PlayEffect(ut, Position);
                        }
                    }
                }

                Targets[i].TickTime += fTickSeconds;
            }
        }
    }
}
