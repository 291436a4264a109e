/*
 * Passive skill that registers its owner as a target when it starts. When the owner dies, it deals
 * the killer damage equal to a percentage of the owner's maximum HP.
 */
using UnityEngine;

public class Skill_DamageByDead : Skill
{
    const string name_DamageRate = "Skill_DamageByDead_DamageRate";
    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);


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

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage, so a value of 30 becomes a rate of 0.3.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
    }

    // Init is called when Skill is created 
    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0f;
        TickTime_AutoAI = 0f;
    }

    public override void PostDied(Unit Attacker, Unit Victim)
    {
        if (Victim == Owner)
        {
            // Example: a max HP of 1000 and a rate of 0.3 give 300 damage. It goes to
            // Attacker.TakeDamage with the dead owner as the source unit and this skill as the
            // damage skill.
            float fDamage = (float)(Owner.GetMaxHP() * fDamageRate);
            float fOriginDamage = fDamage;
            bool bCritical = false;

            bool bEvasion = false;
            bool bPiercing = false;

            Attacker.TakeDamage(Victim, ref fDamage, ref bCritical, ref bEvasion, ref bPiercing, this, ref fOriginDamage, 0, true);
        }

        // This runs outside the owner check, so targets are cleared on any death reported here.
        RemoveAllTargets();
    }
}
