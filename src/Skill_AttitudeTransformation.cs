/*
 * Toggles the owner between two creature models, and the bonuses it gives depend on which form is
 * active. SetParameters reads the level-scaled rates and the model index from the skill table,
 * then precaches the transform effect and that model. If the owner is already changed, StartSkill
 * swaps back at once and records this in bRevertedAtStart, so Active skips a second swap;
 * otherwise Active performs the swap. In both cases Active then heals. The rating getters read
 * Owner.isChangedModel: attack power and speed apply in the original form, and defense, max HP and
 * crowd-control resistance apply in the changed form.
 */
using UnityEngine;

public class Skill_AttitudeTransformation : Skill
{	
    public static readonly string name_AtkPower = "AttitudeTransformation_atkpwr";
    public static readonly string name_AtkSpeed = "AttitudeTransformation_atkspd";
    public static readonly string name_Def = "AttitudeTransformation_def";
    public static readonly string name_HP = "AttitudeTransformation_HP";
    public static readonly string name_ResistCC = "AttitudeTransformation_ResistCC";

    /// <summary>
    /// Each value is stored in a CryptoFloat keyed by one of the name constants above. The
    /// f-prefixed properties below read and write through its value, so the rest of the class works
    /// with plain floats.
    /// </summary>
    CryptoFloat encryptedAtkSpeed = new CryptoFloat(name_AtkSpeed, 0);
    CryptoFloat encryptedResistCC = new CryptoFloat(name_ResistCC, 0);
    CryptoFloat encryptedAtkPower = new CryptoFloat(name_AtkPower, 0);
    CryptoFloat encryptedDef = new CryptoFloat(name_Def, 0);
    CryptoFloat encryptedHP = new CryptoFloat(name_HP, 0);

    float fAtkSpeedRate { get { return encryptedAtkSpeed.value; } set { encryptedAtkSpeed.value = value; } }
    float fResistCC { get { return encryptedResistCC.value; } set { encryptedResistCC.value = value; } }
    float fAttackPower { get { return encryptedAtkPower.value; } set { encryptedAtkPower.value = value; } }
    float fDefRate { get { return encryptedDef.value; } set { encryptedDef.value = value; } }
    float fHPRate { get { return encryptedHP.value; } set { encryptedHP.value = value; } }

    /// <summary>
    /// iOriginalResIndex keeps the Param2 value. iResIndex is overwritten by every ChangeModel call
    /// through its out parameter, so each swap passes in the index returned by the previous one.
    /// </summary>
    int iOriginalResIndex = 0;
    int iResIndex = 0;

    float fAIHPRate = 0.5f;

    int iTransformEffectIndex = 0;
    float fHealHPRate = 0f;

    bool bRevertedAtStart = false;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        
        // Table values are percentages. For example, a Param1 that evaluates to 40 gives 0.4, the
        // HP fraction that IsUsableAI compares against.
        fAIHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        iResIndex = iOriginalResIndex = int.Parse(Res_Skill.Param2);

        fAtkSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
        fAttackPower = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;

        // Param5 drives two bonuses, so the defense rating and the max HP rating are always equal.
        fHPRate = fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
        
        fHealHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;
        fResistCC = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel) * 0.01f;

        iTransformEffectIndex = 3580;
        Singleton<EffectPool>.instance.ForcePrecache(iTransformEffectIndex, 1);

        // Precaching uses the index read from Param2, before any swap has changed iResIndex.
        ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(iResIndex);
        Singleton<ResourceManager>.instance.Precache3DModel(rc);
    }

    public override bool IsUsableAI()
    {
        if (false == base.IsUsableAI())
            return false;

        //목표 HP비율 이상이면 사용하지 않음(변하지 않은 상태일때는)
        float HPRate = (float)( (double)Owner.GetHP() / (double)Owner.GetMaxHP());
        // Above the threshold the AI uses the skill only to revert a changed model. At or below
        // it, the AI uses the skill only to transform an unchanged one. Example with threshold
        // 0.5: at HP 300/1000 = 0.3 an unchanged owner transforms, and at 800/1000 = 0.8 only a
        // changed owner uses it.
        if(HPRate > fAIHPRate)
        {
            if (Owner.isChangedModel == false)
                return false;
        }
        else
        {
            if (Owner.isChangedModel == true)
                return false;
        }

        return true;
    }
    
    protected override void StartSkill()
    {
        
        AddTarget(Owner,null, EPlayEffectPosition.Feet, true, false);

        // The flag records whether this use is a revert, so Active can tell that the model has
        // already been swapped back here.
        bRevertedAtStart = Owner.isChangedModel;
        if (Owner.isChangedModel == true)
        {
            // ChangeMaxHP runs straight after the swap so that max HP matches the restored model
            // before the skill action plays.
            Owner.ChangeModel(Owner, iResIndex, out iResIndex, this);
            Owner.ChangeMaxHP();
        }
    }

    protected override void SkillAction(string AniName)
    {
        // If the model has no animation for this skill, Active is called directly, so the
        // transform still happens, only without the animation and effect.
        if (Owner.hasAnimation(AniName))
        {
            base.SkillAction(AniName);

            if (iTransformEffectIndex > 0)
            {
                Effect eff = Singleton<EffectPool>.instance.GetEffect(iTransformEffectIndex, Owner.thisGameObject, true, false, true, 0, 0);
                if (eff != null)
                    eff.PlayEffect(Owner.GetFeetPosition());
            }
        }
        else
        {
            Active();
        }
    }

    public override bool Active()
    {
        if (false == base.Active())
            return false;
        //능력치 변경
        if (bRevertedAtStart)
            bRevertedAtStart = false;
        else
        {
            // This is reached only when StartSkill did not revert. After a revert the flag is
            // cleared instead, so the model is not swapped back a second time and the next use
            // transforms again.
            Owner.ChangeModel(Owner, iResIndex, out iResIndex, this);
            Owner.ChangeMaxHP();
        }

        //추가 hp회복 0.5 = 50% 
        double healValue = Owner.GetMaxHP() * fHealHPRate;
        // The heal reads max HP after any model change and ChangeMaxHP. For example, max HP 2000
        // with fHealHPRate 0.3 heals 600.
        GC.Heal(Owner, Owner, healValue, this);
        return true;
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        // Offensive bonuses apply only while the owner has its original model.
        if (Owner.isChangedModel == true)
            return 0;

        return fAttackPower;
    }
    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (Owner.isChangedModel == true)
            return 0;

        return fAtkSpeedRate;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        // Defensive bonuses apply only while the model is changed.
        if (Owner.isChangedModel == false)
            return 0;

        return fDefRate;
    }

    public override float GetAddMaxHP_Rating(Unit ut)
    {
        if (Owner.isChangedModel == false)
            return 0;

        return fHPRate;
    }

    public override float GetAddResistFreezing_Value(Unit ut)
    {
        // The single fResistCC value is returned for each crowd-control resistance below.
        if (Owner.isChangedModel == false)
            return 0;
        return fResistCC;
    }

    public override float GetAddResistParalysis_Value(Unit ut)
    {
        if (Owner.isChangedModel == false)
            return 0;
        return fResistCC;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        if (Owner.isChangedModel == false)
            return 0;
        return fResistCC;
    }

    public override float GetAddResistStun_Value(Unit ut)
    {
        if (Owner.isChangedModel == false)
            return 0;
        return fResistCC;
    }

    public override float GetAddResistDistract_Value(Unit ut)
    {
        if (Owner.isChangedModel == false)
            return 0;
        return fResistCC;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        if (Owner.isChangedModel == false)
            return 0;
        return fResistCC;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        if (Owner.isChangedModel == false)
            return 0;
        return fResistCC;
    }

    protected override void Tick()
    {
        // A dead or unspawned owner drops every target this skill holds.
        if (owner.isDied == true || owner.isSpawn == false)
        {
            RemoveAllTargets();
            return;
        }
    }
}
