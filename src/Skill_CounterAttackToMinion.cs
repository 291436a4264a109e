/*
 * Guards the owner against summons that are not friendly. When a hit's real attacker is such a
 * summon, TakeDamage cuts the incoming damage by a share of the original damage, and
 * PostTakeDamage deals a share of the damage taken back to that attacker. Tick keeps Targets
 * matched to the area units the owner may target. It clears them when the owner is dead or not
 * spawned.
 */
using UnityEngine;

/// <summary>
/// 소환수의 공격력, 반사 데미지, 소환수에게 돌려줌.
/// </summary>
public class Skill_CounterAttackToMinion : Skill
{
    static readonly string name_AbsorbDamageRate = "CounterAttackToMinion_DamageRate";
    static readonly string name_BackDamageRate = "CounterAttackToMinion_BackDamageRate";

    CryptoFloat encryptedAbsorbDamageRate = new CryptoFloat(name_AbsorbDamageRate, 0);
    CryptoFloat encryptedBackDamageRate = new CryptoFloat(name_BackDamageRate, 0);

    private float fAbsorbDamageRate { get { return encryptedAbsorbDamageRate.value; } set { encryptedAbsorbDamageRate.value = value; } }
    private float fBackDamageRate { get { return encryptedBackDamageRate.value; } set { encryptedBackDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		// Both parameters are percentages: 30 becomes 0.3.
		fAbsorbDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fBackDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
	}

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        TickTime = 0.5f;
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
    /// 우선 소환수의 공격인지 체크해야함
    /// </summary>
    private bool IsSummonAttack(Unit Attacker, Skill sk)
    {
        // When a skill is given, the unit returned by its GetRealOwner counts as the attacker, so
        // a hit dealt through a skill is traced back to that unit.
        Unit oriAttacker = null;
        if (sk != null)
            oriAttacker = sk.GetRealOwner();
        else
            oriAttacker = Attacker;

        return oriAttacker.isSummon && oriAttacker.isFirend == false;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        if (IsSummonAttack(Attacker, sk) == true)
        {
            // The cut is based on fOriDamage, not on the current fDamage: fOriDamage 200 at 0.25
            // removes 50, so 180 becomes 130.
            fDamage = fDamage - (fOriDamage * fAbsorbDamageRate);
        }

        return true;
    }

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        // These are throwaway by-ref flags for the returned hit, all starting false.
        bool bFakeDamage = false;
        bool bFakeCritical = false;
        bool bFakeEvasion = false;

        if (IsSummonAttack(Attacker, sk) == true)
        {
            Unit oriAttacker = Attacker;
            if (sk != null)
                oriAttacker = sk.GetRealOwner();

            // Example: 130 damage taken at a 0.5 back rate sends 65 to the attacker, with the
            // victim as the source and this skill as the skill.
            float fAttackerDamage = fDamage * fBackDamageRate;

            float original = fAttackerDamage;

            oriAttacker.TakeDamage(Victim, ref fAttackerDamage, ref bFakeDamage, ref bFakeCritical, ref bFakeEvasion, this, ref original);            
        }

        return true;
    }

    protected override void Tick()
    {
        if (owner.isDied == true || owner.isSpawn == false)
        {
            RemoveAllTargets();
            return;
        }
     
        // 적만
        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit target = GC.GetCurrentAreaUnit(i);

            TargetElement element = FindTarget(target);
            // Each pass adds units that newly pass IsCanTarget and removes those that no longer
            // do.
            if (Owner.IsCanTarget(target, true, true, false, true, false) == true)
            {
                if (element == null)
                    AddTarget(target, null, EPlayEffectPosition.Feet);
            }
            else
            {
                if (element != null)
                    RemoveTarget(target);
            }
        }
    }
}
