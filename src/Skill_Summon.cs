/*
 * Keeps one summoned unit for the owner and brings it back on each cast. SetParameters reads the
 * duration, summon id, placement mode and effect ids, then spawns the unit at the origin and
 * immediately calls Spawn(false) on it. Active leaves a live summon where it is or moves and
 * respawns it, heals it to full, plays effects and registers it as a target. Tick removes targets
 * whose time is up, and LeaveUnit shrinks the unit through DelayDisappear, which despawns it
 * unless it was added back meanwhile.
 */
using UnityEngine;
using System.Collections;

public class Skill_Summon : Skill
{
    /// <summary>
    /// The two scales are reciprocals (0.01 × 100 = 1): one shrinks a leaving summon and the other
    /// restores it.
    /// </summary>
    static public float fDiableScale = 0.01f;
    static public float fInverseDiableScale = 100.0f;

    private static readonly string name_ForSeconds = "Skill_Summon_Seconds";

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

    private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }

    private int iSummonIndex;

    int iAIType = 0;

    Unit utSummon = null;

    int iEffectSpawn = 0;
    int iEffectDisappear = 0;
    int iEffectSummon = 0;

    IEnumerator coroutine;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

		fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // int.Parse throws on a missing or non-numeric Param2 or Param3, unlike the TryParse used
        // for the optional ids.
        iSummonIndex = int.Parse(Res_Skill.Param2);
        iAIType = int.Parse(Res_Skill.Param3);

        int paramID;
        if (int.TryParse(Res_Skill.Param4, out paramID))
        {
            iEffectSpawn = paramID;
        }
        if (int.TryParse(Res_Skill.Param5, out paramID))
        {
            iEffectDisappear = paramID;
        }
        if (int.TryParse(Res_Skill.Param6, out paramID))
        {
            iEffectSummon = paramID;
        }
        paramID = 0;

        ResCreature.eType eSummonType = ResCreature.eType.Minion;
        // A Param7 of 1 selects a turret; any other value, or a failed parse that leaves 0, gives
        // a minion.
        int.TryParse(Res_Skill.Param7, out paramID);
        if (paramID == 1)
        {
            eSummonType = ResCreature.eType.Turret;
        }

        if (iEffectSpawn > 0)
        {
            EffectPool.instance.ForcePrecache(iEffectSpawn, 1);
        }

        if (iEffectDisappear > 0)
        {
            EffectPool.instance.ForcePrecache(iEffectDisappear, 1);
        }

        if (iEffectSummon > 0)
        {
            EffectPool.instance.ForcePrecache(iEffectSummon, 1);
        }

        // This goes through GC and Owner, so both must be set before SetParameters; each call
        // spawns a fresh unit and replaces the stored reference.
        utSummon = GC.Spawn(iSummonIndex, Owner.GetTeamIndex(), eSummonType, Vector3.zero, Quaternion.identity, Owner, this);
        utSummon.Spawn(false);
    }

    Vector3 GetSpawnPosition()
    {
        Unit targetUnit = null;

        // Modes 1 to 3 anchor on a unit picked by GC; mode 0, any other value, or no match anchors
        // on the owner.
        if (iAIType == 1)
        {
            targetUnit = GC.FindTarget_HighestAttackPower(Owner, false, true);
        }
        else if (iAIType == 2)
        {
            targetUnit = GC.FindTarget_LowestDef(Owner, false, true);
        }
        else if (iAIType == 3)
        {
            targetUnit = GC.FindTarget_LowestMaxHP(Owner, false, true);
        }
        if (targetUnit == null)
        {
            targetUnit = Owner;
        }
        Vector3 vPos = targetUnit.GetFeetPosition();

        // Mode 0 first shifts the candidate one unit to the anchor's right.
        if (iAIType == 0)
        {
            vPos += targetUnit.tr.right * 1.0f;
        }

        Vector3 vNewPosition = Vector3.zero;
        float dist = 10.0f;
        // The candidate snaps to a nearby position within 10 units; on failure it becomes half a
        // unit right of the anchor's feet. Example: an anchor at the origin with right (1,0,0) and
        // no snap gives (0.5, 0, 0), raised to (0.5, 0.2, 0).
        if (Owner.GetNearestPositionTarget(vPos, ref vNewPosition, dist, true, true) == true)
        {
            vPos = vNewPosition;
        }
        else
        {
            vPos = targetUnit.GetFeetPosition() + targetUnit.tr.right * 0.5f;
        }
        vPos.y += 0.2f;

        return vPos;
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
        // Without a summon unit the cast is skipped entirely, base.Action included.
        if (utSummon == null)
        {
            return;
        }

        base.Action();
    }

    public override bool Active()
    {
        if (!base.Active())
        {
            return false;
        }

        // A living, spawned summon stays in place; otherwise it is moved to a fresh spawn
        // position, respawned and its scale reset.
        if (utSummon.isSpawn == true && utSummon.isDied == false)
        {

        }
        else
        {
            utSummon.SetPosition(GetSpawnPosition());
            utSummon.Spawn(true);
            utSummon.ResetScale();
        }

        // Healing happens in both branches, so recasting on a live summon refreshes it to full HP.
        utSummon.SetHP(utSummon.GetMaxHP());

        if (iEffectSpawn > 0)
        {
            Effect eff = EffectPool.instance.GetEffect(iEffectSpawn, utSummon.thisGameObject, true, false);
            if (eff != null)
            {
                eff.PlayEffect(utSummon.GetFeetPosition());
            }
        }

        if (iEffectSummon > 0)
        {
            Effect eff = EffectPool.instance.GetEffect(iEffectSummon, Owner.thisGameObject, true, false);
            if (eff != null)
            {
                eff.PlayEffect(Owner.GetFeetPosition());
            }
        }

        // Registering the summon as a target gives Tick the entry whose StartTime times the summon
        // out.
        AddTarget(utSummon, null, EPlayEffectPosition.Feet, false, true );

        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // Coroutines cannot run on an inactive object, so the unit is despawned at once instead of
        // fading out.
        if (gameObject.activeSelf == false)
        {
            ut.Spawn(false);
            return;
        }

        coroutine = DelayDisappear(ut);
        StopCoroutine(coroutine);
        StartCoroutine(coroutine);
    }

    IEnumerator DelayDisappear(Unit ut)
    {
        if (iEffectDisappear > 0)
        {
            Effect eff = EffectPool.instance.GetEffect(iEffectDisappear, ut.thisGameObject, true, false);
            if (eff != null)
            {
                eff.PlayEffect(ut.GetFeetPosition());
            }
        }
        ut.TransformScale(fDiableScale);

        yield return new WaitForSeconds(Unit.BlendScaleLength);
        // If the summon was added back as a target during the wait, the shrink is undone instead
        // of the unit being despawned.
        if (FindTarget(ut) != null)
        {
            ut.TransformScale(fInverseDiableScale);
        }
        else
        {
            ut.Spawn(false);
        }
    }

    protected override void Tick()
    {
        if (Owner.isDied == true && Targets.Count > 0 )
        {
            RemoveAllTargets();
            return;
        }

        // An entry expires when StartTime plus GetSummonTime(fForSeconds) is strictly before now:
        // a start of 10 and a summon time of 15 expire once Time.time passes 25.
        int i = 0;
        while (i < Targets.Count)
        {
            if (Targets[i].StartTime + GetSummonTime(fForSeconds) < Time.time )
            {
                if (RemoveTarget(Targets[i].Target) == true)
                {
                    // i is not advanced after a true return, so the loop relies on RemoveTarget
                    // having taken the entry out of Targets; it then checks the entry that moved
                    // into slot i.
                    continue;
                }
            }
            i++;
        }
    }
}
