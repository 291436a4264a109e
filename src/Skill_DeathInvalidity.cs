/*
 * Passive skill that, with a chance set by fRate, cancels a hit that would bring the owner's HP to
 * zero or below, and plays an invincibility effect instead.
 */
using UnityEngine;

public class Skill_DeathInvalidity : Skill
{
	private static readonly string name_Rate						= "Skill_DeathInvalidity";

	private CryptoFloat encryptedRate								= new CryptoFloat(name_Rate, 0.0f);
	protected float fRate 
	{ 
		get { return encryptedRate.value; } 
		set { encryptedRate.value = value; }
	}

	private const int		iEffIndex_Invincible	= 1005;	// 무적 이펙트

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is a percent turned into a fraction, so 30 becomes 0.3.
		fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;			
	}

	public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		// Both tick timers are zeroed right after base initialization.
		TickTime = 0.0f;
		TickTime_AutoAI = 0.0f;
	}

	public override void Action()
	{}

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
		// Registers the owner as its own target at the feet position when the skill starts.
		AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
	}

	public override bool IsSkillAttack()
	{
		return false;
	}

	/// <summary>
	/// The check uses the original, unreduced damage. Both damage values are zeroed only when that
	/// hit is lethal and the random check against fRate passes. It returns true in every case.
	/// </summary>
	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		if (Owner.GetHP() - fOriDamage <= 0.0 && Utility.Math.IsInRandom(fRate, 1.0f))
		{
			fOriDamage			= 0.0f;
			fDamage				= 0.0f;

			Effect eff = EffectPool.instance.GetEffect(iEffIndex_Invincible, Owner.thisGameObject, true, false, true, 0.0f, 1.0f);
			if (eff != null)
			{
				eff.PlayEffect(Owner.GetFeetPosition());
			}
		}
		return true;
	}
}
