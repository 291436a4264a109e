/*
 * Passive that restores a fraction of the owner's max mana whenever a qualifying unit dies,
 * subject to this skill's cooldown. StartSkill subscribes DiedCallback to the controller's unit
 * death event, and DisableSkill unsubscribes it. The normal cast path is stubbed out: Action does
 * nothing and both usability checks return true.
 */
using UnityEngine;
using Utility;

public class Skill_ManaUpAllyDead : Skill
{
    static readonly string name_ManaUp = "Skill_ManaUpAllyDead";
    static readonly string name_TeamCheck = "Skill_ManaUpAllyDead_TeamCheck";

    CryptoFloat encryptedManaUpValue = new CryptoFloat(name_ManaUp, 0);
    float fManaUpValue
    {
        get { return encryptedManaUpValue.value; }
        set { encryptedManaUpValue.value = value; }
    }
    CryptoFloat encryptedTeamCheck = new CryptoFloat(name_TeamCheck, 0);
    /// <summary>
    /// Team filter from Param2. 1 counts only deaths on the owner's team, 2 only deaths on other
    /// teams, and any other value or unparsable text counts every team.
    /// </summary>
    int iTeamCheckFlag
    {
        get { return (int)encryptedTeamCheck.value; }
        set { encryptedTeamCheck.value = value; }
    }
    
    public override void SetParameters(float fSkillLevel)
    {
        base.SetParameters(fSkillLevel);
        // Param1 as a percent of max mana: 10 becomes 0.1, so an owner with 300 max mana gains 30
        // mana per qualifying death.
        fManaUpValue = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

        int tmp;
        if (int.TryParse(Res_Skill.Param2, out tmp))
        {
            iTeamCheckFlag = tmp;
        }
        else
        {
            iTeamCheckFlag = 0;
        }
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
        GC.UnitDiedCallbacks += DiedCallback;
    }
    public override void DisableSkill()
    {
        // The handler is removed only while the skill is not yet disabled, so calling DisableSkill
        // twice does not try to remove it a second time.
        if (false == bIsDisable)
        {
            GC.UnitDiedCallbacks -= DiedCallback;
        }

        base.DisableSkill();
    }

    void DiedCallback(Unit ut)
    {
        if (Owner.isDied)
            return;

        // Summons whose isFirend is false never trigger mana. Non-summons and summons with
        // isFirend set pass on to the team filter.
        if (ut.isSummon && false == ut.isFirend)
        {
            return;
        }

        if (1 == iTeamCheckFlag)
        {
            if (Owner.GetTeamIndex() != ut.GetTeamIndex())
                return;
        }else if(2 == iTeamCheckFlag)
        {
            if (Owner.GetTeamIndex() == ut.GetTeamIndex())
                return;
        }

        // StartTime is set on each payout, which restarts the cooldown, so deaths within the
        // cooldown window grant nothing.
        if (IsUsableCoolTime())
        {
            Owner.AddMana(Owner.GetMaxMana() * fManaUpValue, this);
            StartTime = Time.time;
        }
    }
}
