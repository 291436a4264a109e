/*
 * Hits every unit within fMaxRadius of the owner's feet on the cast itself, with no delay, and
 * then keeps each victim on a timed list. CalcSkillDamage scales the hit by fDamageRate, plays a
 * damage effect on the victim's bone, and registers the victim with an optional lingering debuff
 * effect. GetAddDefense_Rating and GetAddAttackPower_Rating return the negative rates built in
 * SetParameters. Tick removes each victim fForSeconds after its StartTime. SetParameters fills
 * every value from the skill resource and must run before the other calls.
 */
using UnityEngine;


/// <summary>
/// WidePoison 에서 변형.. 주변범위(자신위치) 내에 타겟이 있으면 스킬시전과 동시에 데미지 줌.
/// </summary>
public class Skill_WideES : Skill
{
    public static readonly string name_ForSeconds = "WideES_ForSeconds";
    public static readonly string name_Radius = "WideES_Radius";
    public static readonly string name_DamageRate = "WideES_DamageRate";
    public static readonly string name_DecAttackPowerRate = "WideES_DecAttackPowerRate";
    public static readonly string name_DecDefenceRate = "WideES_DecDefenceRate";
    /// <summary>
    /// Both effect indexes get constructor defaults and can be replaced by Param6 and Param7. A
    /// value of 0 or below disables that effect and skips its precache.
    /// </summary>
    private int iEffIndex_Damage;
    private int iEffIndex_Debuff;
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0f);
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    CryptoFloat encryptedDecAttackPowerRate = new CryptoFloat(name_DecAttackPowerRate, 0f);
    CryptoFloat encryptedDecDefenceRate = new CryptoFloat(name_DecDefenceRate, 0f);

    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private float fMaxRadius
    {
        get { return encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    private float fDecAttackPowerRate
    {
        get { return encryptedDecAttackPowerRate.value; }
        set { encryptedDecAttackPowerRate.value = value; }
    }

    private float fDecDefenceRate
    {
        get { return encryptedDecDefenceRate.value; }
        set { encryptedDecDefenceRate.value = value; }
    }


    public Skill_WideES()
    {
        iEffIndex_Debuff = 1019;
        iEffIndex_Damage = 2029;
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fMaxRadius = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param1, fSkillLevel);
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param2, fSkillLevel) * 0.01f;
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param3, fSkillLevel);
        // Negated: a Param4 result of 20 becomes -0.2, so the rating hook returns a reduction.
        // Param5 is handled the same way.
        fDecAttackPowerRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param4, fSkillLevel) * -0.01f;
        fDecDefenceRate = (float)Utility.MathEvaluator.Evaluate(this.Res_Skill.Param5, fSkillLevel) * -0.01f;

        int val = 0;
        if (int.TryParse(this.Res_Skill.Param6, out val))
        {
            iEffIndex_Damage = val;
        }
        // Precache runs after the parse, so it always uses the index that will actually be played.
        if (iEffIndex_Damage > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage, 3);

        val = 0;
        if (int.TryParse(this.Res_Skill.Param7, out val))
        {
            iEffIndex_Debuff = val;
        }
        if (iEffIndex_Debuff > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Debuff, 3);

    }
    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // GC.GetCurrentAreaUnitNum() 으로 for check하면 영융지전에서 다른 쪽진영 유닛의 스킬을 만나는게 여기서 체크됨.
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            if (Owner.IsCanTarget(ut))
            {
                // 일단 중심점은 자신위치 픽스.
                float fTargetDistance = Vector3.Distance(Owner.GetFeetPosition(), ut.GetFeetPosition());
                // Returns at the first targetable unit inside fMaxRadius. Units farther out are
                // skipped and do not end the search.
                if (fTargetDistance <= fMaxRadius)
                    return Utility.Math.IsInRandom(0.8f, 1f);
            }
        }
        return false;
    }

	public override bool Active()
	{
		if (!base.Active())
			return false;

        // Centred on the owner's current feet position, the same point IsUsableAI measures
        // distance from.
        GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fMaxRadius);

        return true;
    }

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
        // The multiplier comes from fDamageRate combined with the victim's property, and the same
        // call fills iStep.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        Effect Effect = null;
        // 타겟에 DMG Effect 를 본에 끼워서 타격 시점에 보여준다.(Target 에)
        if (iEffIndex_Damage > 0)
        {
            // Passing the victim's GameObject ties the damage effect to that unit. It is played at
            // its Bip001 position.
            Effect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true);
            if (Effect != null)
            {
                Effect.PlayEffect(Victim.GetBip001Position());
            }
        }
        // ePos starts as AttachBone and stays that way when no debuff effect is created;
        // CreateEffect overwrites it otherwise.
        EPlayEffectPosition ePos = EPlayEffectPosition.AttachBone;
        Effect = null;
        if (iEffIndex_Debuff > 0)
        {
            // 타겟에 계속 끼워놓을 이펙트 생성.
            Effect = (Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_Debuff, Victim, out ePos)) as Effect;
        }
        // The victim is registered even with a null effect, so its timed entry still runs.
        AddTarget(Victim, Effect, ePos, true);

        return true;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        // ut is never read; every unit gets the same rate.
        return fDecDefenceRate;
    }

    // 공격력 감소(입힌 데미지).
    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fDecAttackPowerRate;
    }

    // 설정 따라 계산시간만큼 경과 체크.
    protected override void Tick()
    {
        // Expiry counts from each entry's StartTime. With fForSeconds 4, a victim added at 10 s
        // leaves on the first Tick after 14 s. A true result re-reads the same index instead of
        // advancing.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }
    }
}
