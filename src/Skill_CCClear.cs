/*
 * Turns the owner's first crowd-control hit after cooldown into a timed resistance buff. The hit
 * is cleared, and for fForSeconds every CC resistance getter returns fResistCC. EnterUnit hooks
 * delegate_CrowdControl onto each unit the skill enters, but the handler acts only when that unit
 * is the owner. StartSkill registers the owner as the single target, and that target's StartTime
 * marks when the window opened. Tick compares that time with the duration and drops fCurResistCC
 * back to zero, which ends the resistance, hides the buff icon and turns off the effect.
 */
using UnityEngine;
using Utility;

public class Skill_CCClear : Skill
{
    public static readonly string name_ForSeconds = "CCClear_ForSeconds";
    public static readonly string name_ResistCC = "CCClear_resistCC";
    public static readonly string name_CurResistCC = "CCClear_CurresistCC";

    /// <summary>
    /// Visual shown while the resistance window is open. Null means none is playing, and
    /// TurnOnEffect checks this so it never creates a second one.
    /// </summary>
    private Effect effResistCC;

    private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    private float fResistCC { get { return encryptedResistCC.value; } set { encryptedResistCC.value = value; } }
    private float fCurResistCC { get { return encryptedCurResistCC.value; } set { encryptedCurResistCC.value = value; } }

    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    private CryptoFloat encryptedResistCC = new CryptoFloat(name_ResistCC, 0);
    private CryptoFloat encryptedCurResistCC = new CryptoFloat(name_CurResistCC, 0);

    /// <summary>
    /// Effect index kept when Param3 doesn't parse as an integer. A value of zero or less skips
    /// precaching.
    /// </summary>
    private int iEffIndex_ResistCC = 1030;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Param2 is a percentage, so 25 becomes 0.25 added resistance.
        fResistCC = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

        int temp;
        if (int.TryParse(Res_Skill.Param3, out temp))
        {
            iEffIndex_ResistCC = temp;
        }

        if (iEffIndex_ResistCC > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_ResistCC,1);
        }

        // The window starts closed after every parameter load, so reloading parameters never
        // leaves an earlier resistance active.
        fCurResistCC = 0f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // Tick runs every 0.3 s, so the window can outlast fForSeconds by up to one tick.
        TickTime = 0.3f;
        TickTime_AutoAI = 0f;
    }

    protected override void StartSkill()
    {
        // The guard keeps repeated starts from adding the owner twice.
        if (FindTarget(Owner) == null)
        {
            AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
        }
    }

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

    public override bool EnterUnit(Unit ut)
    {
        if (false == base.EnterUnit(ut))
            return false;

        ut.delegate_CrowdControl += delegate_CrowdControl;
        return true;
    }
    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        ut.delegate_CrowdControl -= delegate_CrowdControl;
    }

    private bool delegate_CrowdControl(Unit Victim, Skill sk, float time)
    {
        // Acts only when the cooldown is ready and the victim is the owner. CC on any other
        // entered unit passes through with false.
        if (IsUsableCoolTime() && Owner == Victim)
        {
            Owner.ResetCrowdControl();

            TargetElement sktarget = FindTarget(Owner);

            if (sktarget != null)
            {
                // Restamping the target's StartTime restarts the window, since Tick measures the
                // duration from it.
                sktarget.StartTime = Time.time;
                fCurResistCC = fResistCC;
                TurnOnEffect();
            }

            // StartTime is set even when no target element exists. In that case the CC is still
            // cleared, but no resistance is granted.
            StartTime = Time.time;

            return true;
        }

        return false;
    }

    public override float GetAddResistFreezing_Value(Unit ut)
    {
        // This getter and the six below share one value: zero outside the window and fResistCC
        // inside it.
        return fCurResistCC;
    }

    public override float GetAddResistParalysis_Value(Unit ut)
    {
        return fCurResistCC;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fCurResistCC;
    }

    public override float GetAddResistStun_Value(Unit ut)
    {
        return fCurResistCC;
    }

    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fCurResistCC;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fCurResistCC;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fCurResistCC;
    }

    protected override void Tick()
    {
        if (fCurResistCC > 0)
        {
            for(int i = 0; i < Targets.Count ; i++)
            {
                // Example: fForSeconds 3 and StartTime 10 close the window at the first tick after
                // time 13.
                if(Targets[i].StartTime + fForSeconds < Time.time)
                {
                    fCurResistCC = 0;
                    TurnOffEffect();
                }
            }

        }
    }

    private void TurnOnEffect()
    {
        // Repeated triggers while the effect is playing reuse it rather than stacking new ones.
        if (effResistCC == null)
        {
            EPlayEffectPosition ePlayPositionType;
            effResistCC = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffIndex_ResistCC, Owner, out ePlayPositionType);
            if (effResistCC)
            {
                effResistCC.PlayEffect(Owner, ePlayPositionType);
            }
        }
    }

    private void TurnOffEffect()
    {
        if (effResistCC != null)
        {
            effResistCC.TurnOffEffect(0f, false);
            // Nulling the field lets the next trigger create a fresh effect.
            effResistCC = null;
        }
    }

    public override bool IsShowBuffIcon(Unit ut)
    {
        // The icon is shown only while the resistance window is open.
        if (fCurResistCC > 0)
        {
            return base.IsShowBuffIcon(ut);
        }
        else
        {
            return false;
        }
    }
}
