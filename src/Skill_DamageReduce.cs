/*
 * Aura skill. Every 0.3 s, Tick matches the target list to the units in the current area that the
 * owner can target, leaving out the owner itself. TakeDamage cuts damage by a share of the
 * original hit for every victim except the owner. When the owner dies, all targets are dropped.
 */
using UnityEngine;

public class Skill_DamageReduce : Skill
{
	const string name_Rate = "Skill_DamageReduce";
	private float fRate
	{
		get { return encryptedRate.value; }
		set { encryptedRate.value = value; }
	}

	private CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0);

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		// Param1 is a percentage, so 20 becomes 0.2.
		fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
	}

	// Init is called when Skill is created 
	public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.3f;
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
        AddTarget(Owner, null, EPlayEffectPosition.Feet);
    }

	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
        // The owner takes full damage; only other victims are reduced. Example: an original hit of
        // 100 at rate 0.2 loses 20.
        if (Owner == Victim)
        {
            return true;
        }
		fDamage = fDamage - (fOriDamage * fRate);

		return true;
	}

    protected override void Tick()
    {
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int iTarget = 0; iTarget < GC.GetCurrentAreaUnitNum(); iTarget++)
        {
            Unit Target = GC.GetCurrentAreaUnit(iTarget);
            if (Owner != Target && Owner.IsCanTarget(Target, true, true, false, true, false))
            {
                TargetElement findTarget = FindTarget(Target);
                if (findTarget == null)
                {
                    AddTarget(Target, null, EPlayEffectPosition.Feet, false, false);
                }
            }
            else
            {
                TargetElement findTarget = FindTarget(Target);
                if (findTarget != null)
                {
                    RemoveTarget(Target);
                }
            }
        }
    }
}
