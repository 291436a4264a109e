/*
 * Reacts to the owner taking positive damage from an ultimate-type skill attack: the attacker is
 * added as a target after fDelayTime and removed fForSecond after it was added. DicAddDelay holds
 * one pending coroutine per attacker. PreAttack, for skill attacks not made by the owner, cuts the
 * damage by fDamageDecRate of the original damage and heals the victim by fHealRate of it. Tick
 * expires every target except the owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Skill_Incapacitation : Skill {

  private static readonly string strDelayTime = "Skill_Incapacitation_strDelayTime";


  private CryptoFloat encryptedDelayTime = new CryptoFloat(strDelayTime, 0);

  private float fDelayTime
  {
    set { encryptedDelayTime.value = value; }
    get { return encryptedDelayTime.value; }

  }

  private static readonly string strForSecond = "Skill_Incapacitation_strForSecond";


  private CryptoFloat encryptedForSecond = new CryptoFloat(strForSecond, 0);

  private float fForSecond
  {
    set { encryptedForSecond.value = value; }
    get { return encryptedForSecond.value; }

  }

  private static readonly string strDamageDecRate = "Skill_Incapacitation_strDamageDecRate";


  private CryptoFloat encryptedDamageDecRate = new CryptoFloat(strDamageDecRate, 0);

  private float fDamageDecRate
  {
    set { encryptedDamageDecRate.value = value; }
    get { return encryptedDamageDecRate.value; }

  }

  private static readonly string strHealRate = "Skill_Incapacitation_strHealRate";


  private CryptoFloat encryptedHealRate = new CryptoFloat(strHealRate, 0);

  private float fHealRate
  {
    set { encryptedHealRate.value = value; }
    get { return encryptedHealRate.value; }

  }


	/// <summary>
	/// Maps each attacker to its pending delayed add, so the coroutine can be stopped if that
	/// attacker lands another hit.
	/// </summary>
	Dictionary<Unit,IEnumerator> DicAddDelay = new Dictionary<Unit, IEnumerator>();
	

	public override void Init( ResSkill rs,   ESkillType InType, string strAnim, Unit InOwner , GameController InGC, float fSkillLevel )
	{
		base.Init(rs, InType, strAnim, InOwner, InGC,fSkillLevel );
		TickTime_AutoAI = 0.0f;
	}

	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters(fSkillLevel);
		
		// The delay and duration are in seconds; the reduction and heal rates come in percent.
		fDelayTime       = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1,fSkillLevel);
		fForSecond       = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2,fSkillLevel);
		fDamageDecRate   = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3,fSkillLevel)*0.01f;
		fHealRate        = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4,fSkillLevel)*0.01f;
	}

	protected override void StartSkill()
	{
		AddTarget( Owner,null,EPlayEffectPosition.Feet, true );
	}
	public override bool PostTakeDamage(Unit Attacker , Unit Victim , float fDamage , bool IsCritical , bool bEvasion, bool bPiercing , Skill sk  , float fOrigDamage )
	{
		if(Victim!=Owner) return true;
		if(sk==null) return true;
		if(sk.IsSkillAttack()==false) return true;
        if (sk.Type != Skill.ESkillType.Ultimate ) return true;
        if (fDamage <= 0) return true;

		//Target Add하기.
		if(DicAddDelay.ContainsKey(Attacker))
		{
			StopCoroutine(DicAddDelay[Attacker]);
			DicAddDelay.Remove(Attacker);
		}

		IEnumerator it = DelayAddTarget(Attacker);
		DicAddDelay.Add(Attacker,it);
		StartCoroutine(it);
		return true;
	}

	IEnumerator DelayAddTarget(Unit utAttacker)
	{
		// A zero or negative delay still waits one frame before the target is added.
		if(fDelayTime>0)
		{
			yield return new WaitForSeconds(fDelayTime);
		}
		else
		{
			yield return null;
		}
		AddTarget(utAttacker,null,EPlayEffectPosition.Feet, true );
		// Removes its own entry once it has run, so a later hit starts cleanly.
		DicAddDelay.Remove(utAttacker);
	}
	
	public override bool PreAttack( Unit Attacker , Unit Victim , ref float fDamage , ref bool IsCritical , ref bool bEvasion,ref bool bPiercing , ref Skill sk, ref float fOrigDamage, ref int iStep  )
	{
		if(Attacker == Owner) return true;
		if(sk==null) return true;
		if(sk.IsSkillAttack()==false) return true;
		
		// Example: fDamage 100, fOrigDamage 120 and rate 0.3 give 100 - 36 = 64. Mathf.Max keeps
		// the result from going below 0.
		fDamage = Mathf.Max(0,fDamage - fOrigDamage*fDamageDecRate);
		float fHeal = fOrigDamage*fHealRate;
		if(fHeal >0)
		{
			// The victim is healed with the owner passed as the healer.
			GC.Heal(Owner, Victim, fHeal ,this );
		}
		return true;
	}

	protected override void Tick()
	{
		int i = 0;
		while (i < Targets.Count)
		{
			// The owner is never expired, so the skill stays attached to it.
			if(Owner != Targets[i].Target && 
				Targets[i].StartTime + fForSecond < Time.time
					&& RemoveTarget(Targets[i].Target))
			{
			}
			else
			{
				i++;
			}
		}
	}
}
