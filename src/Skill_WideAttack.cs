/*
 * A passive splash skill: StartSkill adds the owner as its own target, and the rest of the game
 * reads the extra splash damage rate through GetAddSplashDamage_Rate. Action does nothing, because
 * the effect lives only in that returned rate.
 */
using System;
using UnityEngine;

public class Skill_WideAttack : Skill {

    static readonly string name_Rate = "Skill_WideAttack";
    
    CryptoFloat encRate = new CryptoFloat( name_Rate, 0.0f );
    float fRate
    {
        get { return encRate.value; }
        set { encRate.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage, so an evaluated 30 becomes 0.3.
        fRate = ((float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel*1.0f))*0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC , float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.0f;
        TickTime_AutoAI = 0.0f;
    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null, Skill.EPlayEffectPosition.Feet, true);
    }

    public override void Action()
    {
    }

    public override bool IsUsableAI()
    {
        return true;
    }

    /// <summary>
    /// Returns the rate set in SetParameters, or 0 before that has run.
    /// </summary>
    public override float GetAddSplashDamage_Rate()
    {
        return fRate;
    }
}
