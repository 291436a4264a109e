/*
 * Casts a line of delayed area blasts that march forward from an aimed point. SetParameters loads
 * level-scaled values and effect ids, and Action resets the blast counter and puts the step back
 * to Ready. The first Active call after that only aims: it picks a ground point from the
 * screen-centre ray, turns the owner towards the average position of targetable units, and backs
 * the point off by one step along the owner's forward. Each later Active call that base.Active
 * allows starts a DelayAttackAction coroutine, until iMaxCount blasts have begun; each coroutine
 * strikes its own point after a delay and moves the shared point one step on.
 */
using UnityEngine;
using System.Collections;
using Utility;

public class Skill_Stealth : Skill
{
    /// <summary>
    /// Ready aims, AttackRadius starts one blast per allowed Active call, and Finished turns Active
    /// into a no-op that still returns true.
    /// </summary>
    enum EActionStep
    {
        Ready,
		AttackRadius,
        Finished,
    }

    private static readonly string name_DamageRate = "Stealth_DamageRate";
    private static readonly string name_DamageRadius = "Stealth_DamageRadius";
    private static readonly string name_MaxCount = "Stealth_MaxCount";
    private static readonly string name_CurCount = "Stealth_CurCount";
    private static readonly string name_DelayAttackTime = "Stealth_DelayAttackTime";
    private static readonly string name_DeltaRadius = "Stealth_DeltaRadius";

    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0);
    private CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0);
    private CryptoFloat encryptedDeltaRadius = new CryptoFloat(name_DeltaRadius, 0);
    private CryptoFloat encryptedMaxCount = new CryptoFloat(name_MaxCount, 0);
    private CryptoFloat encryptedCurCount = new CryptoFloat(name_CurCount, 0);
    private CryptoFloat encryptedDelayAttackTime = new CryptoFloat(name_DelayAttackTime, 0);

    private float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    private float fDamageRadius { get { return encryptedDamageRadius.value; } set { encryptedDamageRadius.value = value; } }
    private float fDeltaRadius { get { return encryptedDeltaRadius.value; } set { encryptedDeltaRadius.value = value; } }
    /// <summary>
    /// The count is kept in a CryptoFloat and truncated on read, so a stored 3.9 reads back as 3.
    /// </summary>
    private int iMaxCount { get { return (int)encryptedMaxCount.value; } set { encryptedMaxCount.value = value; } }
    private int iCurCount { get { return (int)encryptedCurCount.value; } set { encryptedCurCount.value = value; } }
    private float fDelayAttackTime { get { return encryptedDelayAttackTime.value; } set { encryptedDelayAttackTime.value = value; } }

    protected Vector3 vTargetDir = Vector3.zero;
    protected Vector3 vTargetPos = Vector3.zero;

    private int iEffIndex_Explode = 0;
    private int iEffIndex_Damage = 2101;
    private EActionStep eActionStep;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 is a percentage: an evaluated 150 becomes a multiplier of 1.5 in CalcSkillDamage.
        fDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        fDamageRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        iMaxCount = (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);

        fDelayAttackTime = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
        fDeltaRadius = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
        iCurCount = 0;

        int id = 0;
        // On a failed parse the field keeps its current value; an id is precached only when
        // positive, the same test used before each effect is played.
        if (int.TryParse(Res_Skill.Param6, out id))
        {
            iEffIndex_Explode = id;
        }
        if (iEffIndex_Explode > 0)
        {
            PrecacheEffect(iEffIndex_Explode, 2);
        }

        if (int.TryParse(Res_Skill.Param7, out id))
        {
            iEffIndex_Damage = id;
        }

        if (iEffIndex_Damage > 0)
        {
            PrecacheEffect(iEffIndex_Damage, 3);
        }
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.0f;
        TickTime_AutoAI = 0.3f;
    }

    public override bool IsUsable()
    {
        if (!base.IsUsable())
        {
            return false;
        }
        
        for (int iii = 0; iii < GC.GetCurrentAreaUnitNum(); iii++)
        {
            Unit u = GC.GetCurrentAreaUnit(iii);
            if (Owner.IsCanTarget(u, false, true, false, true, false) == true)
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
        {
            return false;
        }

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override void Action()
    {
        base.Action();

        // Both resets are needed for every cast: without them the count would carry over from the
        // last cast and Active would skip the aiming step.
        iCurCount = 0;
        eActionStep = EActionStep.Ready;
    }

    public override bool Active()
    {
        if (eActionStep == EActionStep.Ready)
        {
            vTargetDir = Vector3.zero;

            // The aim comes from the centre of the main camera's viewport; when there is no pick
            // point or Navi-layer hit, the blasts start from the owner's feet.
            Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f));
            if (PlayerController.pc != null)
            {
                if (PlayerController.pc.GetPickPoint(ref ray, out vTargetPos) == false)
                {
                    vTargetPos = Owner.GetFeetPosition();
                }
            }
            else
            {
                Utility.Game.ECustomLayer eLayer = Utility.Game.ECustomLayer.Navi;
                int mask = Utility.Game.GetCustomLayerMask(eLayer);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask))
                {
                    vTargetPos = hit.point;
                }
                else
                {
                    vTargetPos = Owner.GetFeetPosition();
                }
            }

            // vTargetDir is borrowed here as a running sum of the feet positions of units that
            // pass IsCanTarget; its average, flattened to the owner's height, is the look-at
            // point. With no such unit the owner keeps its facing.
            int iCount = 0;
            for (int iii = 0; iii < GC.GetCurrentAreaUnitNum(); iii++)
            {
                Unit u = GC.GetCurrentAreaUnit(iii);
                if (Owner.IsCanTarget(u, false, false, false, true, false) == false)
                {
                    continue;
                }

                vTargetDir += u.GetFeetPosition();
                iCount++;
            }
            if (iCount > 0)
            {
                vTargetDir /= iCount;
                vTargetDir.y = Owner.GetFeetPosition().y;
                Owner.SetLookat(vTargetDir);
            }

            // The blast line follows the owner's forward as read after SetLookat, and the start
            // point is pulled back one step so the first blast lands on it: with a step of 2 and
            // picked point P, blasts land at P - 2f, P, P + 2f and so on.
            vTargetDir = Owner.tr.forward;
            vTargetPos = vTargetPos - vTargetDir * fDeltaRadius;

            Owner.unitTarget = null;

            eActionStep = EActionStep.AttackRadius;
        }
        else if (eActionStep == EActionStep.AttackRadius)
        {
            // Only this step consults base.Active; a false result leaves the count untouched, so
            // the same blast is tried again on the next call.
            if (!base.Active())
            {
                return false;
            }
            
            StartCoroutine(DelayAttackAction());

            ++iCurCount;
            // The check follows the increment, so an iMaxCount of 0 or less still lets one blast
            // through before the step becomes Finished.
            if (iCurCount >= iMaxCount)
            {
                eActionStep = EActionStep.Finished;
            }
        }

        return true;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();

        // Forcing Finished stops further blasts from starting; coroutines that have already
        // started are not stopped here.
        eActionStep = EActionStep.Finished;
    }

    IEnumerator DelayAttackAction()
    {
		// The point is copied before the shared field advances, so each coroutine keeps its own
		// blast position while later calls move the field on.
		Vector3 vTmpTargetPos = vTargetPos;

		if (iEffIndex_Explode > 0)
		{
			Effect eff = EffectPool.instance.GetEffect(iEffIndex_Explode, Owner.thisGameObject, false, false);
			if (eff)
			{
				// The explode effect plays at the same point that the delayed damage will hit.
				eff.PlayEffect(vTargetPos);
			}
		}

		vTargetPos += vTargetDir * fDeltaRadius;
		yield return new WaitForSeconds(fDelayAttackTime);

		// Damage is dealt through GC.AttackRadius with this skill passed as the source, centred on
		// the point saved at the start.
		GC.AttackRadius(Owner, this, vTmpTargetPos, fDamageRadius);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        // Scales by the level-derived rate through GetSkillDamageRate_AddedProperty, which also
        // fills iStep; the damage effect plays on every victim hit.
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        if (iEffIndex_Damage > 0)
        {
            Effect eff = EffectPool.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false);
            if (eff)
            {
                eff.PlayEffect(Victim.GetBip001Position());
            }
        }

        return true;
    }
}
