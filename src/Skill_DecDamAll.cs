/*
 * Reduces damage taken by units in the area that pass the race filter and the owner's targeting
 * check, and adds the owner as a target as soon as the skill starts. SetParameters yields a
 * positive fraction and a race. Tick keeps the target set matching the area while the owner lives
 * and clears it on death. TakeDamage subtracts a share of the original damage.
 */
using Utility;

public class Skill_DecDamAll : Skill
{
    private static readonly string name_DamageRate = "Skill_DecDamAll_DamageRate";

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }

    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);

	private ResCreature.eRace Race;       // 대미지 감소 종족타입	

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 is a percentage: 15 becomes 0.15. It is kept positive because TakeDamage
        // subtracts it.
        fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

		if (string.IsNullOrEmpty (Res_Skill.Param2))
			this.Race = ResCreature.eRace.None;
		else
			this.Race = (ResCreature.eRace)(int.Parse (Res_Skill.Param2));
    }
    public override void Init(ResSkill rs, Skill.ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        this.TickTime = 0.5f;
        this.TickTime_AutoAI = 0f;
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
        // The owner is made a target at start, before any Tick has scanned the area.
        AddTarget(Owner, null, EPlayEffectPosition.Feet, true);
    }
    public override bool IsSkillAttack()
    {
        return false;
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // The cut is based on fOriDamage, not the current fDamage. With fOriDamage 200, fDamage
        // 180 and rate 0.15, fDamage becomes 150.
        fDamage = fDamage - (fOriDamage * fDamageRate);
        return true;
    }

    #region Tick 관련

    protected override void Tick()
    {
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++)
        {
            Unit unit = GC.GetCurrentAreaUnit(i);
            // The first IsCanTarget flag is true here, where the stat-reduction skills pass false.
            // A unit that no longer qualifies is dropped only if it is currently a target.
            if (IsNoneOrSameRace(unit, Race) && Owner.IsCanTarget(unit, true, true, false, true) == true)
            {
                TargetElement te = FindTarget(unit);
                if (te == null)
                    AddTarget(unit, null, EPlayEffectPosition.Feet);
            }
            else
            {
                TargetElement te = FindTarget(unit);
                if (te != null)
                    RemoveTarget(unit);
            }

        }
    }

    #endregion

}
