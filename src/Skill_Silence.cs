/*
 * Implements a passive silence. StartSkill registers the owner as a permanent target, and at
 * BattleBegin every unit the owner can target in the area is added. EnterUnit silences each unit
 * other than the owner, and IsSilence reports true for any unit but the owner. Tick releases
 * non-owner units after fForSeconds and clears every target once the owner has died.
 */
using UnityEngine;

public class Skill_Silence : Skill
{
    private static readonly string name_ForSeconds = "Skill_Silence_FS";

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    /// <summary>
    /// Declared but never assigned or read.
    /// </summary>
    private float fSilenceStartTime = 0f;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

        Singleton<EffectPool>.instance.ForcePrecache(1034, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        // Set to zero after base.Init, so this value replaces whatever the base class set there.
        TickTime_AutoAI = 0f;
    }

    /// <summary>
    /// Empty, because the skill works only through its registered targets and battle-state events.
    /// </summary>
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

    protected override void StartSkill()
    {
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
    }

    public override bool IsSkillAttack()
    {
        return false;
    }

    public override void StartBattleState(GameController.BattleState State)
    {
        // Only BattleBegin adds units, so units that enter the area later are not silenced by this
        // skill.
        if (State == GameController.BattleState.BattleBegin)
        {
            for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
            {
                Unit ut = GC.GetCurrentAreaUnit(i);

                if (!Owner.IsCanTarget(ut, false, true, false, true))
                    continue;

                AddTarget(ut, null, EPlayEffectPosition.Feet, true, false);
            }
        }
    }
    public override bool IsSilence(Unit ut)
    {
        if (Owner == ut)
            return false;
        return true;
    }
    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
            return false;

        if(Owner != ut)
            ut.SetSilence();
        return true;
    }

    protected override void Tick()
    {
        // The owner's death clears every target, including the owner's own entry; for a live
        // owner, Tick never removes that entry.
        if (Owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].Target == Owner)
            {
                i++;
                continue;
            }

            // The duration counts from when each unit was registered, which for most units is the
            // moment the battle began.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            i++;
        }
    }
}
