/*
 * A passive that heals the owner's side from damage the team deals. StartSkill makes the owner its
 * target and subscribes BattleResultCallback to the controller's battle results, and DisableSkill
 * unsubscribes it. For each result whose attacker shares the owner's team, while the owner lives,
 * the unit returned by GetUnit_LowHPRate is healed by the damage times fRate and shown a heal
 * effect.
 */
using UnityEngine;

public class Skill_Widesuck : Skill
{ 
	private static readonly string name_Rate = "Skill_Widesuck_Rate";

	private CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0f);
	
	protected float fRate
	{
		get { return encryptedRate.value; }
		set { encryptedRate.value = value; }
	}
	
	public override void	SetParameters(float fSkillLevel)				
	{
		base.SetParameters(fSkillLevel);
		// Param1 is a percentage: 20 becomes 0.2, so a qualifying hit of 500 damage heals 100.
		fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
	}
	
	public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 0;
		TickTime_AutoAI = 0f;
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
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true, false);
		GC.BattleResultCallbacks += BattleResultCallback;
	}
	
	public override void DisableSkill()
	{
		if (bIsDisable == false)
		{
			// This must mirror the subscription in StartSkill, or the callback would keep healing
			// after the skill is disabled.
			GC.BattleResultCallbacks -= BattleResultCallback;
		}
		
		base.DisableSkill();
	}
	
	public override bool IsSkillAttack()
	{
		return false;
	}
	
	private void BattleResultCallback( Unit Attacker, Unit Victim, float InDamage, Skill sk)
	{
		if (Owner.isDied == true)
		{
			return;
		}
		
		if ( Attacker.GetTeamIndex() == Owner.GetTeamIndex())
		{
			Unit ReceiveHealUnit = GC.GetUnit_LowHPRate( Owner, true);
			if ( ReceiveHealUnit != null)
			{
				double HealAmount = InDamage * fRate;
				// A zero or negative product from damage and rate produces no heal and no effect.
				if ( HealAmount > 0)
				{
					GC.Heal( Owner, ReceiveHealUnit, HealAmount, this, Victim);
					
					Skill.EPlayEffectPosition eEffectPosition;
					Effect effect = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.Heal, ReceiveHealUnit, out eEffectPosition);
					if (effect != null)
					{
						effect.PlayEffect( ReceiveHealUnit, eEffectPosition);
					}
				}
			}
		}
	}
}
