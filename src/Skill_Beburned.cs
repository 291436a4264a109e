/*
 * Burn aura that runs while the owner is alive and the battle has begun. Once every
 * fDamageTickTime seconds, it damages each unit with a different team index within fRadius of the
 * owner's feet, by a share of the owner's max HP. Init puts the first hit one to two seconds ahead
 * at random. Tick advances fNextDamageTime by one period each time it fires.
 */
using UnityEngine;

//화상
public class Skill_Beburned : Skill
{
    static readonly string name_Radius = "Beburned_Radius";
    static readonly string name_TickTime = "Beburned_TickTime";
    static readonly string name_Damage = "Beburned_Damage";
    
    CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0);
    CryptoFloat encryptedDamageTickTime = new CryptoFloat(name_TickTime, 0);
    CryptoFloat encryptedDamage = new CryptoFloat(name_Damage, 0);

    float fRadius { get { return encryptedRadius.value; } set { encryptedRadius.value = value; } }
    float fDamageTickTime { get { return encryptedDamageTickTime.value; } set { encryptedDamageTickTime.value = value; } }
    float fDamageRateMaxHP { get { return encryptedDamage.value; } set { encryptedDamage.value = value; } }

    int iEffectDamage = 0;
    /// <summary>
    /// The time starts at float.MaxValue, so Tick cannot fire before Init sets a real time.
    /// </summary>
    float fNextDamageTime = float.MaxValue;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage of max HP, while Param1 (radius) and Param3 (period in seconds)
        // are used as evaluated.
        fDamageRateMaxHP = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fDamageTickTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        int i;

        if (int.TryParse(Res_Skill.Param4, out i))
            iEffectDamage = i;

        PrecacheEffect(iEffectDamage, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.2f; // 무한 반복으로
        TickTime_AutoAI = 0;

        // The random first delay staggers the first hit between 1 and 2 seconds after Init.
        fNextDamageTime = Time.time + Random.Range(1f, 2f);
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
        if (owner.isDied == true)
            return;

        if(fNextDamageTime < Time.time)
        {
            // The schedule advances before the battle-state check, so periods that pass outside
            // battle are used up without any damage. For example, a due time of 5.0 with a period
            // of 2 becomes 7.0.
            fNextDamageTime += fDamageTickTime;

            // 대상에게 피해
            if (GC.battleState == GameController.BattleState.BattleBegin)
            {
                float eff_range = fRadius;
                // For example, max HP 5000 with a rate of 0.02 gives 100 damage per victim per
                // period.
                float talent_damage = (float)Owner.GetMaxHP() * fDamageRateMaxHP;

                float fOriDamage = talent_damage;
                bool IsCritical = false;
                bool IsEvasion = false;
                bool IsPiercing = false;

                for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
                {
                    Unit unit = GC.GetCurrentAreaUnit(i);
                    // Units sharing the owner's team index are skipped.
                    if (unit.GetTeamIndex() == Owner.GetTeamIndex())
                        continue;

                    if (unit.IsInRadius(Owner.GetFeetPosition(), eff_range))
                    {
                        // The damage values passed by ref are reset for each victim, so changes one
                        // unit makes do not carry over to the next.
                        talent_damage = (float)Owner.GetMaxHP() * fDamageRateMaxHP;
                        fOriDamage = talent_damage;
                        IsCritical = false;
                        IsEvasion = false;
                        IsPiercing = false;
                        unit.TakeDamage(Owner, ref talent_damage, ref IsCritical, ref IsEvasion, ref IsPiercing, this, ref fOriDamage, 0, true);
                        // The hit effect plays only when Param4 gave a positive effect index.
                        if (iEffectDamage > 0)
                        {
                            Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, unit.thisGameObject, true, false, true, 0, 0);
                            if (eff != null)
                            {
                                eff.PlayEffect(unit.GetCenterPosition());
                            }
                        }
                    }
                }
            }
        }        
    }
}
