/*
 * Counterattack passive: when the owner takes a basic hit from a melee attacker and the skill is
 * usable, it takes that attacker as its target and either starts the kick at once or first dashes
 * within reach at boosted run speed, kicking when the dash ends. Each Active call is one hit; the
 * last of iMaxCount hits goes through GC.Attack and CalcSkillDamage, while earlier ones deal
 * level-scaled damage directly. TargetEnemy, iCurCount and bDashingToTarget carry state between
 * these steps, and Action resets the count and dash flag each time.
 */
using UnityEngine;

public class Skill_HighKick : Skill
{
    private CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    private CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0f);

    private static readonly string name_DamageRate  = "Skill_HighKick_DamageRate";
    private static readonly string name_Count       = "Skill_HighKick_Count";
    /// <summary>
    /// Default effect id, replaced in SetParameters when Param3 parses as an integer.
    /// </summary>
    private int iEffIndex_Dmg = (int)Effect.type.Barghest_Skill_02_Damage;

    private float fDamageRate
    {
        get { return encryptedDamageRate.value; }
        set { encryptedDamageRate.value = value; }
    }
    private int iMaxCount
    {
        // The count is stored as a float and truncated back to an int on each read.
        get { return (int)encryptedCount.value; }
        set { encryptedCount.value = value; }
    }

    private int iCurCount;
    private Unit TargetEnemy;
    private bool bDashingToTarget;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fDamageRate     = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel)) * 0.01f;
        iMaxCount       = (int)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));

        int iTempIdx;

        if (int.TryParse(Res_Skill.Param3, out iTempIdx))
        {
            iEffIndex_Dmg = iTempIdx;
        }

        if (iEffIndex_Dmg > 0)
        {
            Singleton<EffectPool>.instance.ForcePrecache(iEffIndex_Dmg, 1);
        }
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0f;
        TickTime_AutoAI = 0f;
    }

    override protected void StartSkill()
    {
        AddTarget(Owner);
    }

    public override bool IsUsable()
    {
        if (!Owner.IsCanSkillControl()) { return false; }
        if (Owner.aiController.IsUsingSkillState()) { return false; }
        if (!IsUsableCoolTime()) { return false; }
        // A unit that cannot move cannot dash to the attacker, so the counter is refused.
        if (Owner.GetMoveSpeed() <= 0f) { return false; }
        if (Owner.isDashing) { return false; }

        return true;
    }

    public override bool IsUsableAI() { return (true); }

    public override Unit GetLookatTarget() { return TargetEnemy; }

    public override bool Active()
    {
        if (!base.Active()) { return false; }

        if (TargetEnemy == null) { return false; }

        ++iCurCount;

        // Example with iMaxCount 3: the first two calls deal GetDoT times fDamageRate straight to
        // the target and the third uses GC.Attack; a count of 1 or less sends every call through
        // GC.Attack.
        if (iCurCount >= iMaxCount)
        {
            GC.Attack(Owner, TargetEnemy, this);
        }
        else
        {
            float fDamage = GC.GetDoT(Owner, TargetEnemy) * fDamageRate;
            bool bCritical = false;
            bool bEvasion = false;
            bool Piercing = false;
            float fOriDamage = fDamage;

            TargetEnemy.TakeDamage(Owner, ref fDamage, ref bCritical, ref bEvasion, ref Piercing, this, ref fOriDamage, 0, true);
        }

        Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Dmg, TargetEnemy.thisGameObject, true);

        if (eff != null)
        {
            eff.PlayEffect(TargetEnemy.GetBip001Position());
        }

        return (true);
    }

    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage)
    {
        fDamage = fDamage * GetSkillDamageRate_AddedProperty(Victim, fDamageRate, out iStep);

        return true;
    }

    public override float GetAddRunSpeed_Rating(Unit ut)
    {
        if (bDashingToTarget) return 100;
        else return 0;
    }

    public override void SkillEnd()
    {
        base.SkillEnd();
        Owner.DashEnd();
        bDashingToTarget = false;
    }

    public override bool PostTakeDamage(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
    {
        if (Owner != Victim)
        {
            return false;
        }

        if (Attacker.isMeleeType == true)
        {
            // Skill hits do not trigger the counter; a null sk counts as a basic hit.
            if (sk == null || sk.IsSkillAttack() == false)
            {
                if (IsUsable() == true)
                {
                    // TargetEnemy is cleared again below if the attacker cannot be targeted.
                    TargetEnemy = Attacker;

                    if (Owner.IsCanTarget(TargetEnemy, false, true, false, true, false) == true)
                    {
                        if (Owner.IsInAttackRange(TargetEnemy) == true)
                        {
                            Action();
                        }
                        else
                        {
                            Vector3 DirVect = TargetEnemy.GetFeetPosition() - Owner.GetFeetPosition();
                            // The dash stops short by half the attack range plus both radii: at
                            // distance 10 with attack range 4 and radii of 0.5 each, the owner
                            // dashes 7 toward the attacker.
                            float fExceptDist = DirVect.magnitude - (Owner.GetAttackRange() * 0.5f + Owner.GetRadius() + TargetEnemy.GetRadius());
                            Vector3 DashTarget = Owner.GetFeetPosition() + DirVect.normalized * fExceptDist;

                            Vector3 NewDashTarget = Vector3.zero;
                            float MaxDist = 5f;
                            // The point is replaced by the nearest position
                            // GetNearestPositionTarget finds within 5 units, when it finds one.
                            if (Owner.GetNearestPositionTarget(DashTarget, ref NewDashTarget, MaxDist, true) == true)
                            {
                                DashTarget = NewDashTarget;
                            }

                            bDashingToTarget = true;
                            // The flag makes GetAddRunSpeed_Rating return 100 until Action or
                            // SkillEnd clears it.
                            Owner.Dash(DashTarget, 0f, DashController.eCurveType.Basic, Owner.GetMoveSpeed(), DashEnd_Callback, null, "Run");
                        }
                    }
                    else
                    {
                        TargetEnemy = null;
                    }
                }
            }
        }

        return true;
    }

    override public void Action()
    {
        bDashingToTarget = false;

        iCurCount = 0;

        if (TargetEnemy == null)
        {
            return;
        }

        // A target that died before the kick starts cancels it.
        if (TargetEnemy.isDied == true)
        {
            TargetEnemy = null;
            return;
        }

        // 액팅을 한다.
        base.Action();
    }

    void DashEnd_Callback(Unit ut)
    {
        ut.canMove = false;
        ut.canSearch = false;

        Action();
    }
}
