/*
 * Revives the owner after death, a set number of times. StartSkill subscribes DiedCallback to the
 * controller's unit-death event. When the owner dies with charges left, the callback schedules a
 * revive one second later, and Tick then revives at fHPRate and spends a charge. When the owner
 * dies with no charges left, the callback unsubscribes and disables the skill.
 */
using UnityEngine;

public class Skill_AutoRevive : Skill
{   
    static readonly string name_HPRate = "Skill_AutoRevive_HPRate";
    static readonly string name_Count = "Skill_AutoRevive_Count";
    
    CryptoFloat encryptedHPRate = new CryptoFloat(name_HPRate, 0);
    CryptoFloat encryptedCount = new CryptoFloat(name_Count, 0);

    float fHPRate { get { return encryptedHPRate.value; } set { encryptedHPRate.value = value; } }
    /// <summary>
    /// The charge count is stored in a CryptoFloat and truncated back to int on each read.
    /// </summary>
    int Count { get { return (int)encryptedCount.value; } set { encryptedCount.value = value; } }

    float WaitReviveTime = 0;
    bool bDied = false;

    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);

        fHPRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
        Count = int.Parse(Res_Skill.Param2);
    }

    public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

        WaitReviveTime = 0;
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
        // bDied is set on the first death, so a later StartSkill does not add the callback a
        // second time.
        if(bDied == false)
            GC.UnitDiedCallbacks += DiedCallback;
    }

    public override void DisableSkill()
    {
        if (bIsDisable == false)
        {
            GC.UnitDiedCallbacks -= DiedCallback;
        }
        base.DisableSkill();
    }

    void DiedCallback(Unit ut)
    {
        if (Owner != ut)
            return;

        if (Count <= 0)
        {
            GC.UnitDiedCallbacks -= DiedCallback;
            DisableSkill();
            return;
        }

        // A WaitReviveTime of zero means no revive is pending; any other value is the time at
        // which Tick revives.
        WaitReviveTime = Time.time + 1f;
        bDied = true;
    }

    protected override void Tick()
    {
        // For example, if the owner died at 10.0, the revive happens on the first Tick after
        // Time.time passes 11.0, and the timer is then reset to zero.
        if(WaitReviveTime != 0 && WaitReviveTime < Time.time)
        {
            if(Count > 0)
            {
                Owner.Revive(fHPRate, null);
                Count--;
            }
            WaitReviveTime = 0;
        }
    }

}
