/*
 * Magnetic field: when cast, the owner turns toward the average foot position of every unit it can
 * target, and a field is started at that point. While the field lasts, each tick adds enemies
 * inside the radius as targets and drops those that leave. The skill's getters hand listed targets
 * a negative move and attack speed rating and a mana regen reduction. Action fixes the center,
 * Active starts the timer and effect, and Tick maintains the target list until time runs out, the
 * owner dies or DisableSkill is called.
 */
using UnityEngine;
using Utility;

public class Skill_MagneticField : Skill
{
    static readonly string name_Radius = "MagneticField";
    static readonly string name_MoveSpeed = "MagneticField_MoveSpeed";
    static readonly string name_AttackSpeed = "MagneticField_AtkSpeed";
    static readonly string name_Mana = "MagneticField_Mana";

    /// <summary>
    /// Field duration in seconds from Param1. Nothing runs when this is 0 because IsTurnOn then
    /// fails on the first tick.
    /// </summary>
    float fForSeconds;

    float fRadius
    {
        get { return encryptedRadius.value; }
        set { encryptedRadius.value = value; }
    }
    float fMoveSpeed
    {
        get { return encryptedMoveSpeed.value; }
        set { encryptedMoveSpeed.value = value; }
    }
    float fAttackSpeedRate
    {
        get { return encryptedAttackSpeed.value; }
        set { encryptedAttackSpeed.value = value; }
    }
    float fDecManaRegen
    {
        get { return encryptedDecManaRegen.value; }
        set { encryptedDecManaRegen.value = value; }
    }

    CryptoFloat encryptedRadius = new CryptoFloat(name_Radius, 0f);
    CryptoFloat encryptedMoveSpeed = new CryptoFloat(name_MoveSpeed, 0f);
    CryptoFloat encryptedAttackSpeed = new CryptoFloat(name_AttackSpeed, 0f);
    CryptoFloat encryptedDecManaRegen = new CryptoFloat(name_Mana, 0f);

    int iSkillEffect;

    /// <summary>
    /// Time.time at which the field started. 0 is the sentinel meaning the field is off.
    /// </summary>
    float fSkillStartTime;

    Effect Eff;

    float fAddTargetTickTime = 1.0f;
    /// <summary>
    /// Field center computed in Action. It is reused for the effect position and every radius test
    /// in Tick.
    /// </summary>
    Vector3 vEnemiesCenter = Vector3.zero;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        fRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
        // The sign is flipped so the getter returns a penalty: Param3 of 30 becomes -0.3.
        fMoveSpeed = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
        fAttackSpeedRate = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;
        // Kept positive, unlike the two speed values. Param5 of 20 becomes 0.2.
        fDecManaRegen = (float)MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
        {
            int i;
            if (int.TryParse(Res_Skill.Param6, out i))
            {
                iSkillEffect = i;
            }
        }
        // Seconds between target refreshes. Init copies it into TickTime only when it is positive.
        fAddTargetTickTime = (float)MathEvaluator.Evaluate(Res_Skill.Param7, fSkillLevel);

        PrecacheEffect(iSkillEffect, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        // SetParameters is expected to have run before this point. Otherwise the default of 1.0 is
        // used, and a zero or negative table value falls back to a 0.5s tick.
        if (0f < fAddTargetTickTime)
        {
            TickTime = fAddTargetTickTime;
        }
        else
        {
            TickTime = 0.5f;
        }
    }

    /// <summary>
    /// Clears the start time so IsTurnOn reports off, drops every target so the getters stop
    /// applying, and fades the effect over one second.
    /// </summary>
    void TurnOff()
    {
        fSkillStartTime = 0f;
        RemoveAllTargets();

        if (null != Eff)
        {
            Eff.TurnOffEffect(1f);
            Eff = null;
        }
    }
    /// <summary>
    /// Any effect still playing is cut immediately before a new one is fetched. This keeps a recast
    /// from leaving two field effects alive.
    /// </summary>
    void TurnOn()
    {
        fSkillStartTime = Time.time;

        if (null != Eff)
        {
            Eff.TurnOffEffect(0.0f, false);
        }
        Eff = Singleton<EffectPool>.instance.GetEffect(iSkillEffect);
        if (null != Eff)
        {
            Eff.PlayEffect(vEnemiesCenter);
        }
    }
    /// <summary>
    /// On only between the start time and start plus fForSeconds. For example, started at 10.0 with
    /// 5 seconds, it is on until Time.time reaches 15.0.
    /// </summary>
    bool IsTurnOn()
    {
        if (0f == fSkillStartTime)
            return false;
        if (fSkillStartTime + fForSeconds > Time.time)
        {
            return true;
        }

        return false;
    }

    public override void Action()
    {
        base.Action();
        // The old timer is reset here, so Tick treats the field as off until Active calls TurnOn.
        fSkillStartTime = 0f;

        vEnemiesCenter = Vector3.zero;
        int cnt = 0;
        for (int loop = 0; loop < GC.GetCurrentAreaUnitNum(); ++loop)
        {
            Unit target = GC.GetCurrentAreaUnit(loop);

            if (false == Owner.IsCanTarget(target, false, true, false, true))
                continue;

            vEnemiesCenter += target.GetFeetPosition();
            cnt++;
        }
        // If no unit was targetable, the center stays at Vector3.zero and the owner does not turn.
        if (0 >= cnt)
            return;

        vEnemiesCenter /= cnt;
        // The Y value is taken from the owner so the field lies on the owner's ground level, not
        // at the averaged height of the targets.
        vEnemiesCenter.y = Owner.GetFeetPosition().y;
        Owner.SetLookat(vEnemiesCenter);            
    }

    public override void DisableSkill()
    {
        // TurnOff runs before the base disable so targets and the effect are released while the
        // skill is still set up.
        TurnOff();

        base.DisableSkill();
    }
    
    public override bool Active()
    {
        if (false == base.Active())
            return false;

        TurnOn();
        return true;
    }
	
	public override float GetAddRunSpeed_Rating(Unit ut)
    {        
		return fMoveSpeed;
	}
    public override float GetAddAttackSpeed_Rating(Unit ut)
    {        
		return fAttackSpeedRate;
	 }
    public override float GetAddManaDec_Rating(Unit ut)
    {        
		return fDecManaRegen;
	}
    public override float GetSkillAddManaDec_Rating(Unit ut)
    {
        return fDecManaRegen;
    }
    /// <summary>
    /// Each tick walks all units in the area. Units on the owner's team and dead units are skipped
    /// entirely. Living enemies inside the radius are added once, and listed ones now outside the
    /// radius are removed.
    /// </summary>
    protected override void Tick()
    {
        // Death of the owner or an expired duration shuts the field down on the next tick.
        if(owner.isDied || IsTurnOn() == false)
        {
            TurnOff();
            return;
        }

        for (int loop = 0; loop < GC.GetCurrentAreaUnitNum(); ++loop)
        {
            Unit target = GC.GetCurrentAreaUnit(loop);
            TargetElement targetelem = FindTarget(target);

            bool bRemoveTarget = true;
            if (target.GetTeamIndex() == Owner.GetTeamIndex() || target.isDied)
            {
                continue;
            }

			if (target.IsInRadius(vEnemiesCenter, fRadius))
			{
				if (null == targetelem)
				{
					AddTarget(target, null, EPlayEffectPosition.Feet, false, false);
				}
                bRemoveTarget = false;
			}

            if (bRemoveTarget && null != targetelem)
            {
                RemoveTarget(target);
                continue;
            }
		}
	}
}
