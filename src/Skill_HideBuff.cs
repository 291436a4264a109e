/// <summary>
/// Passive skill that adds its owner as its own target at start and, while the owner is hidden,
/// reports level-scaled run and attack speed bonuses; when the owner is visible both bonuses are 0.
/// </summary>
public class Skill_HideBuff : Skill
{
    private CryptoFloat encryptedMoveSpeed = new CryptoFloat(name_MoveSpeed, 0f);
    private CryptoFloat encryptedAttackSpeed = new CryptoFloat(name_AttackSpeed, 0f);

    private static readonly string name_MoveSpeed   = "Skill_HideBuff_MoveSpeed";
    private static readonly string name_AttackSpeed = "Skill_HideBuff_AttackSpeed";

    private float fMoveSpeed
    {
        get { return encryptedMoveSpeed.value; }
        set { encryptedMoveSpeed.value = value; }
    }
    private float fAttackSpeed
    {
        get { return encryptedAttackSpeed.value; }
        set { encryptedAttackSpeed.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        // Param1 feeds attack speed and Param2 move speed, each a percentage turned into a
        // fraction, so 30 gives 0.3.
        fAttackSpeed = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        fMoveSpeed = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel)) * 0.01f;
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
        TickTime_AutoAI = 0f;
    }

    /// <summary>
    /// Action does nothing; the bonuses come only from the rating getters.
    /// </summary>
    public override void Action()
    {
        
    }

    public override bool IsUsable() { return (true); }
    public override bool IsUsableAI() { return (true); }

    override protected void StartSkill()
    {
        AddTarget(Owner);
    }

    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        // Only the owner's hidden state is checked, not the unit passed in, so every ut gets the
        // same value.
        if (Owner.isHidden)
        {
            return fMoveSpeed;
        }
        else
        {
            return 0f;
        }
    }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    {
        if (Owner.isHidden == true)
        {
            return fAttackSpeed;
        }
        else
        {
            return 0f;
        }
    }
}
