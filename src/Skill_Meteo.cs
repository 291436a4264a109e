/*
 * Drops an area attack in expanding rings around the point where the owner stood when the skill
 * was cast. Action records that centre, and Active starts AttackRoutinue. On its first tick the
 * routine calls GC.AttackRadius for a disc of fMaxRadius. Each later tick hits only the band
 * between the previous outer radius and a radius grown by fIncRadius, with fTickSeconds between
 * ticks. CalcSkillDamage scales each hit by fDamageRate and plays a hit effect on the victim,
 * while SetParameters reads the level-dependent values into CryptoFloat-backed properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_Meteo : Skill
{
	private static readonly string name_DamageRate		= "Meteo_DamageRate";
	private static readonly string name_IncDamageRate	= "Meteo_IncDamageRate";
	private static readonly string name_MaxCount		= "Meteo_MaxCount";
	private static readonly string name_TickSeconds		= "Meteo_TS";
	private static readonly string name_MaxRadius		= "Meteo_StartRadius";
	private static readonly string name_IncRadius		= "Meteo_IncRadius";

	private CryptoFloat		encryptedDamageRate	= new CryptoFloat(name_DamageRate, 0);
	private CryptoFloat		encryptedIncDamageRate	= new CryptoFloat(name_IncDamageRate, 0);
	private CryptoFloat		encryptedMaxCount		= new CryptoFloat(name_MaxCount, 0);
	private CryptoFloat		encryptedTickSeconds	= new CryptoFloat(name_TickSeconds, 0);
	private CryptoFloat 	encryptedIncRadius		= new CryptoFloat(name_IncRadius, 0);
	private CryptoFloat		encryptedMaxRadius		= new CryptoFloat(name_MaxRadius, 0);

	/// <summary>
	/// Default effect indices, kept when Param7 or Param8 does not parse as an integer; a value of
	/// 0 or less disables that effect.
	/// </summary>
	private int				iEffIndex_Damage		= 2005;
	private int				iEffIndex_Meteo			= 4060;

	private float	fDamageRate
	{
		get { return encryptedDamageRate.value; }
		set { encryptedDamageRate.value = value; }
	}
	private float	fIncDamageRate
	{
		get { return encryptedIncDamageRate.value; }
		set { encryptedIncDamageRate.value = value; }
	}

	private int		iMaxCount
	{
		// The count is stored as a float and truncated back to int on read.
		get { return (int)encryptedMaxCount.value; }
		set { encryptedMaxCount.value = value; }
	}
	private float	fTickSeconds
	{
		get { return encryptedTickSeconds.value; }
		set { encryptedTickSeconds.value = value; }
	}
	private float	fIncRadius
	{
		get { return encryptedIncRadius.value; }
		set { encryptedIncRadius.value = value; }
	}
	private float	fMaxRadius
	{
		get { return encryptedMaxRadius.value; }
		set { encryptedMaxRadius.value = value; }
	}

	private int		iCurCount;
	private Vector3	vCenterPos;
	Effect			effMeteo;

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Each parameter is a formula evaluated at the skill level; Param3 and Param4 are
		// percentages scaled by 0.01, so 150 becomes 1.5.
		iMaxCount		= (int)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		fTickSeconds	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fDamageRate		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel)*0.01f;
		fIncDamageRate	= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel)*0.01f;
		fMaxRadius		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);
		fIncRadius		= (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param6, fSkillLevel);
		int t = 0;
		if (int.TryParse(Res_Skill.Param7, out t))
		{
			iEffIndex_Meteo = t;
		}
		if (iEffIndex_Meteo>0)
		{
			PrecacheEffect(iEffIndex_Meteo, 1);
		}

		if (int.TryParse(Res_Skill.Param8, out t))
		{
			iEffIndex_Damage = t;
		}
		if (iEffIndex_Damage>0)
		{
			PrecacheEffect(iEffIndex_Damage, 3);
		}
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		// Auto AI Parameter
		TickTime					= 0f;
		TickTime_AutoAI				= 0.3f;
	}

	public override void Action()
	{
		base.Action ();

		// The centre is fixed here, so the rings stay where the owner stood even if the owner
		// moves while the routine runs.
		vCenterPos = Owner.GetFeetPosition();
		iCurCount = 0;
	}

	public override bool Active ()
	{
		if (!base.Active())
			return false;

		StartCoroutine(AttackRoutinue());

		return true;
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable ())
			return false;

		// Usable only while at least one unit in the current area passes the owner's targeting
		// check.
		for (int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			if (Owner.IsCanTarget(ut, false, true, false))
				return true;
		}
		return false;
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI ())
			return false;

		return Utility.Math.IsInRandom(0.9f, 1f);
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
	{
		fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

		if (iEffIndex_Damage>0)
		{
			Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Damage, Victim.thisGameObject, true, false, true, 0.0f, 0.0f);
			if (eff)
			{
				eff.PlayEffect(Victim.GetBip001Position());
			}
		}
		
		return true;
	}

	IEnumerator AttackRoutinue()
	{
		// Turning off first releases any meteo effect held from an earlier cast, since effMeteo
		// holds a single effect and would otherwise be overwritten while still playing.
		TurnOffEffect();
		TurnOnEffect();

		iCurCount = 0;
		float fInRadius = fMaxRadius;
		float fOutRadius = 0f;
		for (int j=0; j<iMaxCount; j++)
		{
			if (j<=0)
			{
				GC.AttackRadius(Owner, this, vCenterPos, fInRadius);
			}
			else
			{
				// Worked example: fMaxRadius 3, fIncRadius 2 and iMaxCount 3 give a disc of radius
				// 3 on tick 0, the band 3 to 5 on tick 1 and the band 5 to 7 on tick 2; iCurCount
				// equals j here because it rises once per tick.
				fOutRadius = fMaxRadius + (iCurCount*fIncRadius);
				
				for (int i=0; i<GC.GetCurrentAreaUnitNum(); i++)
				{
					Unit ut = GC.GetCurrentAreaUnit(i);
					// Excluding units inside fInRadius limits this tick to the new band that
					// earlier ticks did not cover; selection here compares team indices only
					// rather than calling IsCanTarget.
					if (Owner.GetTeamIndex() != ut.GetTeamIndex() && !ut.IsInRadius(vCenterPos, fInRadius) && ut.IsInRadius(vCenterPos, fOutRadius))
					{
						GC.Attack(Owner, ut, this);
					}
				}
				
				// chance in min Radisus each count
				fInRadius = fOutRadius;
			}
			
			yield return new WaitForSeconds(fTickSeconds);
			
			iCurCount++;
		}

		TurnOffEffect();
	}

	void	TurnOffEffect()
	{
		if (effMeteo!=null)
		{
			effMeteo.TurnOffEffect(0f, false);
			effMeteo = null;
		}
	}
	void	TurnOnEffect()
	{
		if (iEffIndex_Meteo>0)
		{
			effMeteo = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Meteo, Owner.thisGameObject, false, false, false, 0f, 0f);
			if (effMeteo != null)
			{
				effMeteo.PlayEffect(vCenterPos);
			}
		}
	}
}
