/*
 * Self-buff that, on activation, attaches a buff effect to the owner and lists the owner as a
 * target for fForSeconds. While listed, the owner gets raised attack power, attack speed, move
 * speed and blood suck, plus one shared resistance value returned for seven crowd-control kinds.
 * Tick expires the entry, or clears all entries if the owner dies. All percentage parameters are
 * scaled by 0.01, so a table value of 25 yields 0.25.
 */
using UnityEngine;
using Utility;

public class Skill_MakeFrantic : Skill
{
	float fForSeconds
	{
		get { return encryptedForSeconds.value; }
		set { encryptedForSeconds.value = value; }
	}
	float fAttackPower
	{
		get { return encryptedAtkPower.value; }
		set { encryptedAtkPower.value = value; }
	}
	float fAttackSpeed
	{
		get { return encryptedAtkSpeed.value; }
		set { encryptedAtkSpeed.value = value; }
	}
	float fMoveSpeed
	{
		get { return encryptedMoveSpeed.value; }
		set { encryptedMoveSpeed.value = value; }
	}
	float fBloodsuck
	{
		get { return encryptedBloodsuck.value; }
		set { encryptedBloodsuck.value = value; }
	}
	float fResistCC
	{
		get { return encryptedResistCC.value; }
		set { encryptedResistCC.value = value; }
	}

	public static readonly string name_ForSeconds = "MakeFrantic_ForSeconds";
	public static readonly string name_AtkPower = "MakeFrantic_atkpwr";
	public static readonly string name_AtkSpeed = "MakeFrantic_atkspd";
	public static readonly string name_MoveSpeed = "MakeFrantic_movespd";
	public static readonly string name_Bloodsuck = "MakeFrantic_Bloodsuck";
	public static readonly string name_ResistCC = "MakeFrantic_resistCC";
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	CryptoFloat encryptedAtkPower = new CryptoFloat(name_AtkPower, 0f);
	CryptoFloat encryptedAtkSpeed = new CryptoFloat(name_AtkSpeed, 0f);
	CryptoFloat encryptedMoveSpeed = new CryptoFloat(name_MoveSpeed, 0f);
	CryptoFloat encryptedBloodsuck = new CryptoFloat(name_Bloodsuck, 0f);
	CryptoFloat encryptedResistCC = new CryptoFloat(name_ResistCC, 0f);

	/// <summary>
	/// Effect ids from Param7 and Param8. A slot whose text does not parse as an int stays 0.
	/// </summary>
	int[] iBuffEffects = new int[2];
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fAttackPower = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
		fAttackSpeed = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
		fMoveSpeed = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * 0.01f;
		fBloodsuck = (float)MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * 0.01f;
		fResistCC = (float)MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel) * 0.01f;
		{
			int i;
			if (int.TryParse(Res_Skill.Param7, out i))
			{
				iBuffEffects[0] = i;
			}
			if(int.TryParse(Res_Skill.Param8, out i))
			{
				iBuffEffects[1] = i;
			}
		}
		
		PrecacheEffect(iBuffEffects[0], 1);
		PrecacheEffect(iBuffEffects[1], 1);
	}

    public override bool Active()
    {
        if (false == base.Active())
            return false;

		// The starting value is only a default. CreateEffect writes the position the effect
		// actually uses through epep, and that value is passed to AddTarget.
		EPlayEffectPosition epep = EPlayEffectPosition.AttachBone;
		Effect eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iBuffEffects[0], Owner, out epep);
		AddTarget(Owner, eff, epep, true, false);

        return true;
    }
	
	protected override void Tick()
	{        
		if (owner.isDied)
		{
			RemoveAllTargets();
			return;
		}

        // The index only advances when nothing was removed at the current slot. After a successful
        // RemoveTarget, the same index is checked again.
        for (int loop = 0; loop < Targets.Count; )
        {
            // An entry expires once its start time plus fForSeconds has passed. For example, an
            // entry started at 20.0 with 8 seconds is removed on the first tick after 28.0.
            if (Targets[loop].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[loop].Target)) {
                    continue;
                }
            }
            ++loop;
        }
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fAttackPower;
    }
    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        return fAttackSpeed;
    }
    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        return fMoveSpeed;
    }
	public override float GetAddBloodSuck_Value(Unit ut)
    {
        return fBloodsuck;
    }
    /// <summary>
    /// This value and the six resist getters below all return the same Param6-derived fResistCC. A
    /// Param6 of 40 gives 0.4 resistance to each kind.
    /// </summary>
    public override float GetAddResistFreezing_Value(Unit ut)
    {
        return fResistCC;
    }
    public override float GetAddResistParalysis_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistPetrifaction_Value(Unit ut)
    {
        return fResistCC;
    }
    public override float GetAddResistStun_Value(Unit ut)
    {
        return fResistCC;
    }
    public override float GetAddResistDistract_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistAirborne_Value(Unit ut)
    {
        return fResistCC;
    }

    public override float GetAddResistOppression_Value(Unit ut)
    {
        return fResistCC;
    }
}
