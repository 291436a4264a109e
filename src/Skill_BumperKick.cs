/*
 * A Skill_Waterboom variant whose skill attack dashes the owner up to TargetEnemy and strikes on
 * arrival. Action_SkillAttack works out where the dash ends, and Owner.Dash carries the owner
 * there over fDashTime. DashEnd_Callback then releases the target lock, applies GC.Attack and ends
 * the skill, and SkillEnd also calls DashEnd.
 */
using System;
using UnityEngine;

public class Skill_BumperKick : Skill_Waterboom
{
    private float fDashTime { get { return encryptedDashTime.value; } set { encryptedDashTime.value = value; } }
    CryptoFloat encryptedDashTime = new CryptoFloat(name_DashTime, 0);
    static readonly string name_DashTime = "BumperKick_DashTime";

    // Property '설정값' //////////////////////////////////////////////////////
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param4 sets the dash duration that is passed to Owner.Dash.
        fDashTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel); // 단축지속시간
    }

    // 발동 ///////////////////////////////////////////////////////////
    protected override void Action_SkillAttack()
    {
        Vector3 distance = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
        // The dash length is the distance between feet positions minus the owner's radius plus the
        // target's radius, e.g. 10 apart with radii 1 and 2 gives 11.
        float diff = distance.magnitude - Owner.GetRadius() + TargetEnemy.GetRadius();
        Vector3 destination = Owner.GetFeetPosition() + distance.normalized * diff;

        Vector3 newNode = Vector3.zero;
        float fDiffRadius = 5.0f;
        // If GetNearestPositionTarget finds a position within 5 units of the computed point, the
        // dash goes there instead.
        if (Owner.GetNearestPositionTarget(destination, ref newNode, fDiffRadius, true, false))
        {
            destination = newNode;
        }

        diff = Vector3.Distance(Owner.GetFeetPosition(), destination);
        // Distance divided by duration, e.g. 8 units over 0.5 gives 16, which is passed to Dash as
        // its damage-time argument.
        float fDashDamageTime = diff / fDashTime;

        Owner.Dash(destination, fDashTime, DashController.eCurveType.Basic, fDashDamageTime, DashEnd_Callback);
    }

    private void DashEnd_Callback(Unit ut)
    {
        // The lock and target are cleared before the hit lands. The skill is then ended and the
        // default dash callback runs.
        Owner.UnLockTarget();
        Owner.unitTarget = null;
        GC.Attack(Owner, TargetEnemy, this);
        Owner.SkillEnd();
        Owner.DefaultDash_Callback(Owner);
    }

    //  스킬 종료 //////////////////////////////////////////////////////
    public override void SkillEnd()
    {
        base.SkillEnd();
        Owner.DashEnd();
    }
}
