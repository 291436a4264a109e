/*
 * Temporarily replaces the owner's stats with another stat set for fForSeconds, and adds flat
 * attack, defense and max HP ratings. Active fills stat from the owner's hero info and the Param2
 * index, then adds the owner as a target. EnterUnit keeps the current stats in oldStat, rescales
 * the model and swaps in the new stats while keeping the HP fraction and mana, then attaches the
 * buff effect to the pelvis bone. Tick removes the target once the duration has passed, and
 * LeaveUnit undoes each of these steps. The rating getters return their rates without any
 * condition.
 */
using UnityEngine;

public class Skill_Awaken : Skill
{
    //각성(변신) 스킬
    static readonly string name_ForSeconds = "Skill_Awaken_Seconds";
    static readonly string name_AttackPower = "Skill_Awaken_AtkPower";
    static readonly string name_Defense = "Skill_Awaken_Defense";
    static readonly string name_MaxHP = "Skill_Awaken_MaxHP";
    
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedAttackPowerRate = new CryptoFloat(name_AttackPower, 0);
    CryptoFloat encryptedDefenseRate = new CryptoFloat(name_Defense, 0);
    CryptoFloat encryptedMaxHPRate = new CryptoFloat(name_MaxHP, 0);

    float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    float fAttackPowerRate { get { return encryptedAttackPowerRate.value; } set { encryptedAttackPowerRate.value = value; } }
    float fDefenseRate { get { return encryptedDefenseRate.value; } set { encryptedDefenseRate.value = value; } }
    float fMaxHPRate { get { return encryptedMaxHPRate.value; } set { encryptedMaxHPRate.value = value; } }

    Transform trAttachedEffBone;
    int iEffIndex_Buff = 0;
    Effect effBuff;

    UnitStat oldStat;
    UnitStat stat = new UnitStat();
    int iIndex = 0;
    float fTransformScale = 1f;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

        // If Param2 is not a number, the stat index falls back to 0.
        if (int.TryParse(Res_Skill.Param2, out iIndex) == false)
            iIndex = 0;

        fAttackPowerRate = (float) Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fDefenseRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
        fMaxHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;

        int i;
        // The buff effect index changes only when Param6 parses. Otherwise it stays 0, which turns
        // off both precaching and the buff effect.
        if(int.TryParse(Res_Skill.Param6, out i))
            iEffIndex_Buff = i;

        if(iEffIndex_Buff > 0)
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Buff, 1);        
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // The bone is looked up once, from the model present at Init. With no model,
        // trAttachedEffBone stays null and no buff effect is ever attached.
        if(InOwner.model != null)
            trAttachedEffBone = InOwner.model.transform.FindChild(Unit.StringKeys.BonePath_Pelvis);
        else
            trAttachedEffBone = null;
    }

    public override bool Active()
    {
        if (base.Active() == false)
            return false;

        stat.SetStats(Owner.heroInfo, Owner.heroInfo.SlotNum, iIndex);

        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
        return true;
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fAttackPowerRate;
    }
    
    public override float GetAddDefense_Rating(Unit ut)
    {
        return fDefenseRate;
    }

    public override float GetAddMaxHP_Rating(Unit ut)
    {
        return fMaxHPRate;
    }
    
    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false)
            return false;

        // oldStat keeps the stats the owner had before the change, and LeaveUnit restores them.
        oldStat = Owner.stat;

        // The scale factor is the ratio of the new scale to the old one. For example, 1.5 / 1.0 =
        // 1.5 here, and LeaveUnit later applies 1 / 1.5 to return to the original size.
        fTransformScale = stat.Scale / oldStat.Scale;
        ut.TransformScale(fTransformScale);

        // HP is captured as a fraction before the stats change and reapplied to the new max HP, so
        // the owner keeps the same share of health. Mana is carried over as a raw value.
        double hpRateValue = ut.GetHP() / ut.GetMaxHP();
        float mpRateValue = ut.GetMana();
        ut.ChangeStats(stat);
        ut.UpdateBuffer();
        // Max HP is read only after both ChangeStats and UpdateBuffer have run.
        ut.SetHP(ut.GetMaxHP() * hpRateValue);
        ut.SetMana(mpRateValue);

        if (trAttachedEffBone != null && iEffIndex_Buff > 0)
        {
            // Any buff effect already playing is turned off first, so that two never play at once.
            if (effBuff != null)
                effBuff.TurnOffEffect(0.0f, false);
            effBuff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Buff, Owner.thisGameObject, false, false, false, 0, 0);
            if (effBuff != null)
            {
                effBuff.PlayEffect(trAttachedEffBone, Vector3.zero, Vector3.zero, Vector3.zero);
            }
        }

        
        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        double hpRateValue = ut.GetHP() / ut.GetMaxHP();
        float mpRateValue = ut.GetMana();
        ut.ChangeStats(oldStat);
        ut.UpdateBuffer();
        ut.SetHP(ut.GetMaxHP() * hpRateValue);
        ut.SetMana(mpRateValue);

        // Dividing by the same factor EnterUnit used returns the model to its earlier scale.
        ut.TransformScale(1f / fTransformScale);
        
        if (effBuff != null)
        {
            effBuff.TurnOffEffect(0.0f, false);
            effBuff = null;
        }
    }

    protected override void Tick()
    {
        if (owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        // When RemoveTarget succeeds, i does not advance, so the entry that follows is still
        // checked. If RemoveTarget fails, i moves past the entry.
        for (int i = 0; i < Targets.Count;)
        {
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                
            }
            else
                ++i;
        }
    }
}
