/*
 * Boss passive that raises the owner's attack power rating by a fixed step every fTickSeconds. The
 * owner's own entry, added in StartSkill, carries the timer, and StartBattleState restarts it at
 * BattleBegin. While the owner is dead or not spawned, Tick resets the bonus to 0 and keeps the
 * timer at the current time. GetAddAttackPower_Rating reports the accumulated bonus for any unit
 * passed to it.
 */
using UnityEngine;
using Utility;

public class Skill_Bosscry : Skill
{
    private static readonly string name_TickSeconds = "Skill_Bosscry_TS";
    private CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0.0f);

    // 증가하는 초당 공격력
    private static readonly string name_IncAttackPowerRate = "Skill_Bosscry_IAPR";
    private CryptoFloat encryptedIncAttackPowerRate = new CryptoFloat(name_IncAttackPowerRate, 0.0f);

    // 증가하는 수치
    private static readonly string name_AddAttackPowerRate = "Skill_Bosscry_AAPR";
    private CryptoFloat encryptedAddAttackPowerRate = new CryptoFloat(name_AddAttackPowerRate, 0.0f);

    protected float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
    protected float fIncAttackPowerRate { get { return encryptedIncAttackPowerRate.value; } set { encryptedIncAttackPowerRate.value = value; } }
    protected float fAddAttackPowerRate { get { return encryptedAddAttackPowerRate.value; } set { encryptedAddAttackPowerRate.value = value; } }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fTickSeconds = (float)MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
        fIncAttackPowerRate = (float)MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel) * 0.01f;
        // Re-applying parameters also drops any accumulated bonus.
        fAddAttackPowerRate = 0.0f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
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
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override void StartBattleState(GameController.BattleState State)
    {
        if (State == GameController.BattleState.BattleBegin )
        {
            TargetElement target = FindTarget(Owner);
            if (target != null)
            {
                // Time spent before the battle begins is not counted toward growth.
                target.TickTime = Time.time; ;
            }
        }
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fAddAttackPowerRate;
    }

    protected override void Tick()
    {
        if (Owner.isDied || !Owner.isSpawn)
        {
            fAddAttackPowerRate = 0.0f;
            if (Targets.Count > 0)
            {
                Targets[0].TickTime = Time.time;
            }
            return;
        }

        for (int i = 0; i < Targets.Count; i++)
        {
            // Example: a Param2 of 5 adds 0.05 per period, so after 4 periods the rating is 0.2.
            // The timestamp moves by one period, so a late Tick catches up one step at a time.
            if (Targets[i].TickTime + fTickSeconds < Time.time)
            {
                // 공격력 증가
                fAddAttackPowerRate += fIncAttackPowerRate;
                Targets[i].TickTime += fTickSeconds;
            }

        }
    }
}
