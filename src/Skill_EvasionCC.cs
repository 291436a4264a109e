/*
 * Passive that applies crowd control to an attacker after a run of consecutive evaded non-skill
 * hits. PostTakeDamage counts evasions in fCount, ignores critical hits and resets the count on a
 * landed hit. When the count reaches fCondition, it tries crowd control on the attacker if the
 * skill has a property. SetParameters and the owner's death also reset the count.
 */
using UnityEngine;

public class Skill_EvasionCC : Skill
{
	private static readonly string name_Condition = "Skill_EvasionCC_Condtion";
	private static readonly string name_Count = "Skill_EvasionCC_Count";

	CryptoFloat encryptedCondition = new CryptoFloat(name_Condition, 0);

	protected float fCondition				// 조건 카운트
	{
		get 
		{
			return encryptedCondition.value;
		}
		set
		{
			encryptedCondition.value = value;
		}
	}

	CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0);

	protected float fCount					// 현재 횟수
	{
		get 
		{
			return encryptedCount.value;
		}
		set
		{
			encryptedCount.value = value;
		}
	}

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fCondition = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
		// Re-reading parameters always starts a new run.
		fCount = 0.0f;
	}

	public override void Init(ResSkill rs,
							ESkillType InType,
							string strAnim, 
							Unit InOwner, 
							GameController InGC,
							float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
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

	protected override void StartSkill()
	{
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	/// <summary>
	/// CC 조건 횟수 카운트는 스킬공격을 제외한 물리공격에 대해서만 해당된다.
	/// </summary>
	public override bool IsSkillAttack() { return false; }

	public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if (sk == null || sk.IsSkillAttack() == false)
		{
			// Critical hits are skipped entirely. With fCondition 3, the sequence evade, critical,
			// evade, evade triggers on the fourth call.
			if (IsCritical == true)
			{
				// CC 조건 횟수 카운팅에서는 치명타 체크(카운팅 하지 않음)
			}
			else
			{
				// CC 조건 횟수 카운팅
				if (bEvasion == true)
					fCount++;
				else
					fCount = 0.0f;

				// CC 조건 횟수에 다다르면 CC 발동
				if (fCount >= fCondition)
				{
					// CC 발동
					if (GetSkillProperty() != ESkillProperty.None)
						Attacker.TryCrowdControl(this);

					// The count resets even when no crowd control was tried because the property
					// is None.
					fCount = 0.0f;
				}
			}
		}

		return true;
	}

	public override void PostDied(Unit Attacker, Unit Victim)
	{
		if (Victim == Owner)
			fCount = 0;
	}
}
