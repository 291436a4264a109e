/*
 * Keeps its owner hidden as a passive: the owner hides again once fForSeconds pass after it last
 * came out, and is forced out after fForSeconds2 of hiding, on taking damage, on receiving a
 * debuff, or on crowd control. Each break goes through DoAction, which stamps the owner's target
 * element TickTime, and Tick compares that stamp and the element's StartTime against the two
 * durations. The crowd control handler is attached to the unit only between EnterUnit and
 * LeaveUnit.
 */
using UnityEngine;

public class Skill_Hideusual : Skill
{
    private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    private CryptoFloat encryptedForSeconds2 = new CryptoFloat(name_ForSeconds2, 0f);

    private static readonly string name_ForSeconds = "Skill_Hideusual_FS";
    private static readonly string name_ForSeconds2 = "Skill_Hideusual_FS2";

    private float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    private float fForSeconds2
    {
        get { return encryptedForSeconds2.value; }
        set { encryptedForSeconds2.value = value; }
    }

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        fForSeconds = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel));
        fForSeconds2 = (float)(Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel));

        Singleton<EffectPool>.instance.ForcePrecache((int)Effect.type.Hiding_01, 1);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
        TickTime = 0.3f;
        TickTime_AutoAI = 0f;
    }

    public override void Action()
    {

    }

    public override bool IsUsable() { return (true); }
    public override bool IsUsableAI() { return (true); }

    override protected void StartSkill()
    {
        if (AddTarget(Owner) == true)
        {
            Skill.TargetElement TempElement = FindTarget(Owner);
            // Backdating TickTime by fForSeconds makes the re-hide check in Tick pass on its first
            // run after this, so the owner hides without waiting.
            TempElement.TickTime = Time.time - fForSeconds;
        }
    }

    public override void StartBattleState(GameController.BattleState State)
    {
        if (State == GameController.BattleState.BattleBegin)
        {
            Skill.TargetElement TempElement = FindTarget(Owner);
            // This relies on StartSkill having added the owner; StartTime is reset so the
            // fForSeconds2 limit counts from battle start.
            TempElement.StartTime = Time.time;
        }
    }

    public override bool IsSkillAttack() { return false; }

    public override bool EnterUnit(Unit ut)
    {
        if (!base.EnterUnit(ut))
        {
            return false;
        }

        ut.delegate_CrowdControl += delegate_CrowdControl;

        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);
        ut.delegate_CrowdControl -= delegate_CrowdControl;
    }

    override protected void Tick()
    {
        if (Owner.isDied == true)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count; ++i)
        {
            // Example with fForSeconds 3 and fForSeconds2 10: hidden at time 0, forced out on the
            // first tick after 10, hidden again about 3 seconds later if nothing else broke it
            // sooner.
            if (Targets[i].Target.isHidden == true && Targets[i].StartTime + fForSeconds2 < Time.time)
            {
                DoAction();
            }

            if (Targets[i].TickTime + fForSeconds < Time.time)
            {
                // 아무 피격도 없었으므로 다시 은신을 시킨다.
                if( Targets[i].Target.isHidden == false )
                {
                    // The long duration leaves ending the hide to DoAction rather than to a timer.
                    Targets[i].Target.SetHide(99999);
                    Targets[i].StartTime = Time.time;
                }
            }
        }
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
    {
        // Any hit with positive original damage counts, even if the damage chain has already
        // brought fDamage down to zero.
        if (fOriDamage > 0f)
        {
            DoAction();
        }

        return true;
    }

    public override void PostAddBuffer(Unit ut, Skill sk)
    {
        if (sk.buffType == ResSkill.eBuffType.Debuff)
        {
            DoAction();
        }
    }



    private bool delegate_CrowdControl(Unit Victim, Skill sk, float time)
    {
        DoAction();
        return false;
    }

    private void DoAction()
    {
        // Hits and debuffs that land while the owner is already visible change nothing, so they do
        // not push back the next re-hide.
        if (Owner.isHidden)
        {
            Skill.TargetElement TempElement = FindTarget(Owner);
            if (TempElement != null)
            {
                TempElement.TickTime = Time.time;
            }

            Owner.SetHide(-1f);
        }
    }
}
