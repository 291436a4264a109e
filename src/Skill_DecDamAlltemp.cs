/*
 * Cuts damage taken for a fixed time after activation, either for the caster alone or for every
 * targetable unit in the area. SetParameters reads the duration, a positive damage fraction, an
 * effect id and the target mode. Active adds targets according to that mode, and EnterUnit plays
 * the effect on each unit as it becomes a target. TakeDamage subtracts a share of the original
 * damage, and Tick removes targets whose time has run out.
 */
using Utility;

public class Skill_DecDamAlltemp : Skill
{
    /// <summary>
    /// The target mode is read from Param4. OWNER is the default, both at field initialisation and
    /// when Param4 is empty.
    /// </summary>
    private enum ETargetType : int
    {
        ALL,             // 영역 안의 모든 대상 유니트
        OWNER,           // 시전하는 유니트
    }

    private static readonly string name_DamageRate = "Skill_IncHPRAlltemp";

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);

    public float fForSeconds;
    int iEffectIndex;
    private ETargetType TargetType = ETargetType.OWNER;     // 유니트들의 타입

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage: 25 becomes 0.25. Param1 is the duration in seconds.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

        int EffectIndex = 0;
        if (int.TryParse(Res_Skill.Param3, out EffectIndex))
            iEffectIndex = EffectIndex;

        if (string.IsNullOrEmpty(Res_Skill.Param4))
            TargetType = ETargetType.OWNER;
        else
            TargetType = Utility.Game.ParseToEnum<ETargetType>(Res_Skill.Param4, true);

        PrecacheEffect(iEffectIndex, 4);
    }
    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Utility.Math.IsInRandom(0.9f, 1f);
    }
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // With fOriDamage 120 and rate 0.25, 30 is taken off whatever fDamage already holds.
        fDamage = fDamage - (fOriDamage * this.fDamageRate);
        return true;
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        // ALL adds each area unit that passes the owner's targeting check; any other mode adds
        // only the owner.
        if (TargetType == ETargetType.ALL)
        {
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
            {
                Unit ut = GC.GetCurrentAreaUnit(i);
                if (!Owner.IsCanTarget(ut, true, true, false, true))
                    continue;

                AddTarget(ut, null, EPlayEffectPosition.Feet, true);
            }
        }
        else
        {
            AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
        }

        return true;
    }
    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
            return false;

        // An effect id of 0 or below means no effect, and a null result from the pool is skipped.
        if (iEffectIndex > 0)
        {
            EPlayEffectPosition TargetBone;

            Effect effect = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectIndex, ut, out TargetBone);
            if (effect != null)
                effect.PlayEffect(ut, TargetBone);
        }

        return true;
    }

    #region Tick 관련.

    protected override void Tick()
    {
        // Uses the same expiry rule as the other timed skills: a target goes once StartTime +
        // fForSeconds is below Time.time. After a successful removal, i stays put so the same slot
        // is checked again.
        for (int i = 0; i < Targets.Count; )
        {
            if ((Targets[i].StartTime + fForSeconds) < UnityEngine.Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            else
            {
                i++;
            }
        }
    }

    #endregion

}
