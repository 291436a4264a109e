/*
 * Summons a copy of the owner as a decoy and may swap places with it. SetParameters creates the
 * clone, and Active places it next to the owner with the owner's HP ratio, rolls whether to swap,
 * and registers the clone as the skill's target. LeaveUnit calls Spawn(false) on the clone again
 * and plays the disappear effect. Tick removes the clone when the owner dies or when
 * GetSummonTime(fForSeconds) has passed. The three stat modifiers return fixed negative rates for
 * any unit passed in.
 */
using UnityEngine;
using Utility;
using System.Globalization;

public class Skill_Shadowclone : Skill
{
    private static readonly string name_ForSeconds = "Skill_Shadowclone_Seconds";
    private static readonly string name_AttackPower = "Skill_Shadowclone_AtkPower";
    private static readonly string name_Def = "Skill_Shadowclone_Def";
    private static readonly string name_HP = "Skill_Shadowclone_HP";

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
    CryptoFloat encryptedAttackPower = new CryptoFloat(name_AttackPower, 0);
    CryptoFloat encryptedDef = new CryptoFloat(name_Def, 0);
    CryptoFloat encryptedHP = new CryptoFloat(name_HP, 0);

    float fForSeconds  
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }
    float fAttackPowerRate  
    {
        get { return encryptedAttackPower.value; }
        set { encryptedAttackPower.value = value; }
    }
    float fDefenseRate  
    {
        get { return encryptedDef.value; }
        set { encryptedDef.value = value; }
    }
    float fHPRate  
    {
        get { return encryptedHP.value; }
        set { encryptedHP.value = value; }
    }

    Unit utSummon;
    int iEffectDisappear;
    float fChangeRate = 1f;

    public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters( fSkillLevel );

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // The stat parameters are percentages scaled by -0.01, so a value of 30 becomes -0.3.
        fAttackPowerRate = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;
        fDefenseRate = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
        fHPRate = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;

        int temp = 0;
        bool check = int.TryParse( Res_Skill.Param5, out temp );
        if( check == true )
        {
            iEffectDisappear = temp;
        }

        float temp2 = 0;
        // Param6 is read with invariant culture as a percentage, so 40 becomes 0.4. If it does not
        // parse, fChangeRate keeps its initial 1.
        bool check2 = float.TryParse(Res_Skill.Param6, NumberStyles.Float, CultureInfo.InvariantCulture, out temp2);
        if (check2 == true)
        {
            fChangeRate = temp2 * 0.01f;
        }

        PrecacheEffect(iEffectDisappear, 1);


       
        // The clone uses the owner's own creature index and team and starts at the origin.
        // Spawn(false) is called here and Spawn(true) only in Active, which is why Action refuses
        // to run when utSummon is null.
        utSummon = GC.Spawn( Owner.res_Creature.Index, Owner.GetTeamIndex(), ResCreature.eType.Clone, Vector3.zero, Quaternion.identity, Owner, this);
        utSummon.Spawn(false);       
    }

    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fAttackPowerRate;
    }

    public override float GetAddDefense_Rating(Unit ut)
    {
        return fDefenseRate;
    }

    public override float GetAddMaxHP_Rating(Unit ut)
    {
        return fHPRate;
    }

    Vector3 GetSpawnPosition()
    {
        // Aims two units to the owner's right. A nearest position found within 10 units replaces
        // that point, and the result is lifted 0.2 on y.
        Vector3 targetPos = Owner.GetFeetPosition() + Owner.tr.right * 2f;
        Vector3 safePos = Vector3.zero;
        float fScanDistance = 10f;
        
        
        if (Owner.GetNearestPositionTarget(targetPos, ref safePos, fScanDistance, true, true))
        {
            targetPos = safePos;
        }
        else
        {
            targetPos = Owner.GetFeetPosition() + Owner.tr.right * 2f;
        }

        targetPos.y += 0.2f;

        return targetPos;
    }

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        return Math.IsInRandom(0.9f, 1f);
    }

    public override void Action()
    {
        if (utSummon == null)
        {
            return;
        }

        base.Action();
    }

    public override bool Active()
    {

        if (base.Active() == false) return false;

        Vector3 spawnpos = GetSpawnPosition();

        utSummon.SetPosition(spawnpos);
        utSummon.ResetScale();
        utSummon.Spawn(true);
        // The clone copies the owner's HP ratio: an owner at 600 of 1000 HP gives a clone at 60%
        // of its own max HP.
        double dHPRatio = Owner.GetHP() / Owner.GetMaxHP();
        utSummon.SetHP(dHPRatio * utSummon.GetMaxHP());

        bool IsChanged = false;

        if (Math.IsInRandom(fChangeRate, 1f))
        {
            IsChanged = true;
        }

        // On a swap, the clone takes the owner's spot, and the owner moves to the spawn point and
        // restarts its target search.
        if (IsChanged)
        {
            utSummon.SetPosition( Owner.GetFeetPosition() );
            Owner.SetPosition( spawnpos );
            Owner.ChangeAIState( AIController.State.FindTarget );
        }

        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
        {
            Unit ut = GC.GetCurrentAreaUnit( i );

            if ( ut == Owner )
                continue;

            if (ut.GetTeamIndex() == Owner.GetTeamIndex())
            {
                continue;
            }

            // Enemies drop the owner for the clone only when a swap happened. Without one, their
            // targets are left as they are.
            if( ut.unitTarget == Owner && IsChanged )
            {
                ut.UnLockTarget();
                ut.unitTarget = utSummon;
            }
        }

        AddTarget( utSummon, null, EPlayEffectPosition.Feet, true, false );
		// The disappear effect is fetched twice so that one copy plays at the clone and one at the
		// owner.
		Effect effect_dissappear = Singleton<EffectPool>.instance.GetEffect(iEffectDisappear, null, false, false, false);

		if (effect_dissappear != null)
		{
			effect_dissappear.PlayEffect(utSummon.GetFeetPosition());
		}

		effect_dissappear = Singleton<EffectPool>.instance.GetEffect(iEffectDisappear, null, false, false, false);
		if (effect_dissappear != null)
		{
			effect_dissappear.PlayEffect(Owner.GetFeetPosition());
		}


        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false) return false;

        return true;
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);      

        utSummon.Spawn(false);        

		Effect effect_dissappear = Singleton<EffectPool>.instance.GetEffect(iEffectDisappear, null, false, false, false);
		if (effect_dissappear != null)
		{
			effect_dissappear.PlayEffect( utSummon.GetFeetPosition() );
		}
    }

	protected override void Tick()
	{
        // If the owner has died, every target is removed at once and the timed check is skipped.
        if (Owner.isDied == true && Targets.Count > 0)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < Targets.Count;)
		{
			if( Targets[i].StartTime + GetSummonTime( fForSeconds ) < Time.time )
			{
				if (RemoveTarget(Targets[i].Target)) {
					continue;
				}
			}

			++i;
		}
	}

}
