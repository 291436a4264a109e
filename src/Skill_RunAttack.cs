/*
 * Dashes the owner into contact with its current target and then strikes once. Action captures the
 * owner's target and resets the step to DashReady. The first Active call plans and starts the
 * dash. The next call, once base.Active allows it, deals damage and moves to Finished, and later
 * calls only return true. DashEnd_Callback restores the captured target after the dash, and
 * SkillEnd ends any dash still running.
 */
using UnityEngine;
using Utility;

public class Skill_RunAttack : Skill {

    private static readonly string name_DamageRate = "RunAttack_DamageRate";
    private static readonly string name_DashTime = "RunAttack_DashTime";
    private static readonly string name_DamageRadius = "RunAttack_DamageRadius";

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    CryptoFloat encryptedDamageTime = new CryptoFloat(name_DashTime, 0);
    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);

    float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    float fDashTime
    {
        get { return encryptedDamageTime.value; }
        set { encryptedDamageTime.value = value; }
    }
    float fDamageRadius
    {
        get { return encryptedDamageRadius.value; }
        set { encryptedDamageRadius.value = value; }
    }

    enum EActionStep
    {
        DashReady,
        Attack,
        Finished,
    }

    Skill_RunAttack.EActionStep eActionStep;
    Unit TargetEnemy;
	int iEffIndex_Damage = 0;

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters( fSkillLevel );

        // Param1 is a percentage, so 150 becomes a rate of 1.5. Param2 is the dash duration and
        // Param3 the hit radius, both used as evaluated.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDashTime = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        fDamageRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

		int temp = 0;
		// If Param4 does not parse, iEffIndex_Damage keeps its previous value, which starts at 0,
		// and nothing is precached.
		bool check0 = int.TryParse(Res_Skill.Param4, out temp);
		if (check0 == true) {
			iEffIndex_Damage = temp;
		}

		if (iEffIndex_Damage > 0) {
			Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Damage,1);
		}

	}

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        if (Owner.unitTarget == null)
            return false;

        if (IsNoneOrSameProperty(Owner.unitTarget) == false)
            return false;



        return Math.IsInRandom(0.9f, 1f);
    }

    public override void Action()
    {
        // The target is captured here so the later steps and GetLookatTarget keep using it even if
        // the owner's target changes during the dash.
        TargetEnemy = Owner.unitTarget;
        if (TargetEnemy == null)
        {
            return;
        }

        eActionStep = Skill_RunAttack.EActionStep.DashReady;
        base.Action();
    }

    public override Unit GetLookatTarget()
    {
        return TargetEnemy;
    }

    public override bool Active()
    {
        if (TargetEnemy == null)
        {
            return false;
        }

        if (eActionStep == EActionStep.DashReady)
        {
            Vector3 dir = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
            // Subtracting both radii stops the dash where the two bodies touch: feet 10 apart with
            // radii 1 and 0.5 give a dash of 8.5 along dir.
            float fDistance = dir.magnitude - (Owner.GetRadius() + TargetEnemy.GetRadius());
            Vector3 finalpos = Owner.GetFeetPosition() + dir.normalized * fDistance;

            Vector3 secondpos = Vector3.zero;

            float fScanDistance = 5f;

            // If a nearest position is found within 5 units, it replaces the planned point, and
            // the distance below is measured to it instead.
            if (Owner.GetNearestPositionTarget(finalpos, ref secondpos, fScanDistance, true, false))
            {
                finalpos = secondpos;
            }

            fDistance = Vector3.Distance(Owner.GetFeetPosition(), finalpos);
            // Speed is chosen so the dash lasts fDashTime: 8.5 units over 0.5 seconds gives 17.
            float fDashSpeed = fDistance / fDashTime;

            Owner.Dash(finalpos, fDashTime, DashController.eCurveType.Basic, fDashSpeed, DashEnd_Callback);

            eActionStep = EActionStep.Attack;
        }
        else if (eActionStep == EActionStep.Attack)
        {
            if (base.Active() == false)
                return false;

            // A radius of zero or less hits only the captured target. Otherwise everything within
            // the radius of the owner's feet, measured after the dash, is attacked.
            if (fDamageRadius <= 0)
            {
                GC.Attack(Owner, TargetEnemy, this);

            }
            else
            {
                GC.AttackRadius(Owner, this, Owner.GetFeetPosition(), fDamageRadius);
            }

            eActionStep = EActionStep.Finished;
        }


        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        Owner.DashEnd();
    }

    void DashEnd_Callback(Unit ut)
    {
        // Unlocking and then reassigning the target keeps the owner on the enemy it dashed at
        // before the default dash handling runs.
        Owner.UnLockTarget();
        Owner.unitTarget = TargetEnemy;
        Owner.DefaultDash_Callback(Owner);
    }
   
}
