/*
 * Heals the owner by a fraction of its max HP at a fixed interval. StartSkill registers the owner
 * as a tracked target, and Tick heals each live entry once its interval passes, playing a heal
 * effect. Action is empty and both usability checks return true. When the battle begins,
 * StartBattleState restarts the owner entry's timer so the first heal comes one interval into the
 * fight.
 */
using UnityEngine;



public class Skill_Godprotection : Skill
{
    protected CryptoFloat encryptedTickSeconds = new CryptoFloat("Skill_Godprotection_TS", 0.0f);
	protected float 	fTickSeconds
	{
        get { return encryptedTickSeconds.value; }
        set { encryptedTickSeconds.value = value; }
	}
    //------------------------------------------------------------------------------
    protected CryptoFloat encryptedRate = new CryptoFloat("Skill_Godprotection_Rate", 0.0f);
    protected float 	fRate
	{
        get { return encryptedRate.value; }
        set { encryptedRate.value = value; }
	}

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fTickSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage of max HP; for example, 2 becomes 0.02.
        fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim,
        Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.3f;            // 도착시점을 조금 늦춘다(이펙트 마무리 시점)
        TickTime_AutoAI = 0.0f;     // AI는 필요없다!
    }

    /// <summary>
    /// This does nothing, so casting has no effect. The skill works only through StartSkill and
    /// Tick.
    /// </summary>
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
		AddTarget(Owner, null, EPlayEffectPosition.Feet);
	}
	
	public override bool IsSkillAttack()	{ return false; }

    public override void StartBattleState(GameController.BattleState State)
    {
        if (State == GameController.BattleState.BattleBegin)
        {
            // If the owner has no entry, FindTarget returns null and nothing changes.
            TargetElement TElement = FindTarget(Owner);
            if (TElement != null)
            {
                TElement.TickTime = Time.time;
            }
        }
    }

    protected override void Tick()
    {
        if (Owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; ++i)
        {
            // The comparison is strict. For example, with an interval of 5 and TickTime 10, the
            // heal happens on the first frame after Time passes 15.
            if (Targets[i].TickTime + fTickSeconds < Time.time)
            {
                if (Targets[i].Target.isDied == false)
                {
                    // For example, 8000 max HP × 0.02 gives a heal of 160. A rate of zero or less
                    // skips both the heal and its effect.
                    double dAddHP = (Targets[i].Target.GetMaxHP() * fRate);

                    if (dAddHP > 0.0d)
                    {
                        GC.Heal(Owner, Targets[i].Target, dAddHP, this, null);

                        EPlayEffectPosition pep;
                        Effect effect = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Heal, Targets[i].Target, out pep);
                        if (effect != null)
                        {
                            effect.PlayEffect(Targets[i].Target, pep);
                        }
                    }
                }

                // The timer advances even when the target is dead. Dead entries stay in the list
                // and keep their schedule.
                Targets[i].TickTime += fTickSeconds;

            }
        }
	}
}
