/*
 * Moves debuffs off the owner onto the unit it hits with a normal attack. PostAttack drops hits by
 * other units, evaded hits and skill attacks, then DoAction walks the attacker's buff list with a
 * random check against fRate for each debuff. A debuff placed by a third unit is handed to the
 * victim with ReplaceTarget, and one placed by the victim is removed. One whose owner is the
 * attacker is left alone. If anything changed, a Purify effect plays on the owner.
 */
using System;
using System.Linq;
using UnityEngine;
using Utility;

public class Skill_DebuffTransfer : Skill
{
	private static readonly string name_Rate = "Skill_DebuffTransfer";
	private CryptoFloat encryptedRate = new CryptoFloat (name_Rate, 0.0f);
	protected float fRate {
		get {
			return encryptedRate.value;
		}
		set {
			encryptedRate.value = value;
		}
	}

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

		// Param1 is a percentage chance per debuff, so 30 becomes 0.3.
		fRate = ((float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)))*0.01f;

        Singleton<EffectPool>.instance.ForcePrecache(1024, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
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
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true, false);
	}

	public override bool IsSkillAttack()
	{
		return false;
	}



	public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		if(Owner != Attacker)
			return true;

		if(bEvasion == true)
		{
			return true;
		}

		// スキルで攻撃した場合は、デバフ移しの処理をおこなわない
		if(sk == null || sk.IsSkillAttack() == false)
		{
			// A null sk counts as a normal attack.
			DoAction(Attacker, Victim);
		}

		return true;
	}

	protected void DoAction(Unit Attacker, Unit Victim)
	{
		bool bEffect = false;

		int i = 0;
		// After a successful move or removal, i is not advanced, so the entry now at i is examined
		// next; every other case moves on.
		while (i < Attacker.Buffer.Count)
		{
			if(Attacker.Buffer[i].buffType == ResSkill.eBuffType.Debuff)
			{
				// Each debuff gets its own random check, so with four debuffs anywhere from none
				// to all four may be moved.
				if(Utility.Math.IsInRandom(fRate, 1.0f))
				{
					if(Attacker.Buffer[i].owner != Victim && (Attacker.Buffer[i].owner != Attacker))
					{
						// If ReplaceTarget fails, the debuff stays on the attacker and the loop
						// moves on.
						if(Attacker.Buffer[i].ReplaceTarget(Attacker, Victim))
						{
							bEffect = true;
							continue;
						}
					}
					else if(Attacker.Buffer[i].owner != Attacker)
					{
						// Reached only when the debuff's owner is the victim, so it is removed
						// rather than handed back to the unit that placed it.
						Attacker.RemoveBuffer(Attacker.Buffer[i]);
						bEffect = true;
						continue;
					}
				}
			}
			i++;
		}

		if (bEffect)
		{
			Skill.EPlayEffectPosition ePos;
			Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.Purify, Owner , out ePos);
			if(eff != null)
			{
				eff.PlayEffect(Owner, ePos);
			}
		}
	}
}
