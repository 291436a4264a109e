/*
 * Marks every unit the owner can target in the area with an attack-power debuff, then damages
 * targetable units from the owner's damage-over-time value and calls the owner's taunt. Action
 * sets the step to Ready. The first Active call adds the targets, with EnterUnit playing the
 * debuff effect on each, and moves to AttackRadius. Each later Active call that base.Active lets
 * through deals another round of damage. GetAddAttackPower_Rating supplies the negative rate, Tick
 * drops targets that died or outlasted fForSeconds, and SkillEnd sets the step to Finished.
 */
using UnityEngine;
using Utility;



public class Skill_Scream : Skill
{
    private static readonly string name_MaxTickSeconds = "Scream_MTS";
    private static readonly string name_TickDamageRate = "Scream_TD";
    private static readonly string name_ForSeconds = "Scream_FS";
    private static readonly string name_AtkPower = "Scream_ATK";

    CryptoFloat encryptedMaxTickSeconds = new CryptoFloat(name_MaxTickSeconds, 0);
    CryptoFloat encryptedTickDamageRate = new CryptoFloat(name_TickDamageRate, 0);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedAtkPower = new CryptoFloat(name_AtkPower, 0);

    float fMaxTickSeconds
    {
        get { return encryptedMaxTickSeconds.value; }
        set { encryptedMaxTickSeconds.value = value; }
    }
    float fTickDamageRate
    {
        get { return encryptedTickDamageRate.value; }
        set { encryptedTickDamageRate.value = value; }
    }
    float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    float fDecAttackPower
    {
        get { return encryptedAtkPower.value; }
        set { encryptedAtkPower.value = value; }
    }


    enum EActionStep
    {
        Ready,
        AttackRadius,
        Finished,
    }

    EActionStep eActionStep;
    int iEffIndex_Damage = 0;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fMaxTickSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage of GC.GetDoT dealt per hit, so 30 becomes 0.3.
        fTickDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // Scaling by -0.01 turns a positive percentage into a reduction: a Param4 of 20 becomes
        // -0.2.
        fDecAttackPower = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;




        int temp = 0;
        // If Param5 does not parse, the damage effect index stays 0 and no effect is precached or
        // played.
        bool check0 = int.TryParse(Res_Skill.Param5, out temp);
        if (check0 == true)
        {
            iEffIndex_Damage = temp;
        }
        
        if (iEffIndex_Damage > 0)
        {
            PrecacheEffect(iEffIndex_Damage, 3);
        }


    }
    public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    }

    public override void Action()
    {
        base.Action();

        eActionStep = EActionStep.Ready;        
    }

    public override bool Active()
    {
        // The Ready step never consults base.Active, so targets are registered on the first call
        // no matter what it would return.
        if (eActionStep == EActionStep.Ready)
        {
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
            {
                Unit ut = GC.GetCurrentAreaUnit(i);

                if (Owner.IsCanTarget(ut, false, true, false, true, false) == false)
                {
                    continue;
                }

                AddTarget(ut, null, EPlayEffectPosition.Feet, true, false);
            }

            eActionStep = EActionStep.AttackRadius;
        }
        else if (eActionStep == EActionStep.AttackRadius)
        {
            if (base.Active() == false)
                return false;


            // Damage comes from scanning the area again rather than Targets, so it reaches every
            // unit targetable at this moment, including ones not registered in the Ready step.
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i)
            {
                Unit ut = GC.GetCurrentAreaUnit(i);

                if (Owner.IsCanTarget(ut, false, true, false, true, false) == false)
                {
                    continue;
                }


                float fDamage = GC.GetDoT(Owner, ut) * fTickDamageRate;

                // fOrigDamage keeps the amount from before TakeDamage, because TakeDamage may
                // change fDamage through its ref parameter.
                float fOrigDamage = fDamage;
                bool IsCritical = false;
                bool IsMiss = false;
                bool IsEvasion = false;

                ut.TakeDamage(Owner, ref fDamage, ref IsCritical, ref IsMiss, ref IsEvasion, this, ref fOrigDamage, 0, true);
                
                if (iEffIndex_Damage > 0)
                {
                    Effect effect = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, ut.thisGameObject, true, false, true);
                    if (effect != null)
                    {
                        effect.PlayEffect(ut.GetBip001Position());
                    }
                }
            }

            // TryTaunt runs once per damage round, after every unit in the area has been
            // processed.
            Owner.TryTaunt();
        }

        return true;
    }

	public override bool EnterUnit(Unit ut)
	{
		if (base.EnterUnit(ut) == false) return false;

		EPlayEffectPosition ePlayEffPos = EPlayEffectPosition.AttachBone;
		Effect effDebuffAttack = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.DebuffAttack, ut, out ePlayEffPos);
		if (effDebuffAttack != null)
		{
			effDebuffAttack.PlayEffect(ut, ePlayEffPos);
		}

		return true;
	}

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;


        return Math.IsInRandom(0.9f, 1f);
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fDecAttackPower;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        eActionStep = EActionStep.Finished;
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; )
        {
			// A target leaves early if it has died, and otherwise once StartTime plus fForSeconds
			// has passed. The index advances only when nothing was removed.
			if ((Targets[i].Target.isDied == true) || (Targets[i].StartTime + fForSeconds) < Time.time)
            {
				if (RemoveTarget(Targets[i].Target)) {
					continue;
				}
            }

            ++i;
        }
    }


}
