/*
 * Grants skill-damage immunity to every unit the owner can target in the current area, and drops
 * those units as targets after fForSeconds. Active registers each targetable unit through
 * AddTarget, EnterUnit switches immunity on for each unit entered, and Tick removes targets whose
 * time has run out. The AI only considers the skill when targetable units are at or below half
 * health.
 */
using UnityEngine;
using Utility;


public class Skill_SDImmuneAll : Skill
{
    private static readonly string name_ForSeconds = "Skill_CurseCloud_ForSeconds";

    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);

    float fForSeconds
    {
        get { return encryptedForSeconds.value; }
        set { encryptedForSeconds.value = value; }
    }

    public override void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
    {
        base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    }


	public override void SetParameters( float fSkillLevel )
	{
		base.SetParameters ( fSkillLevel );

        fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);

        Singleton<EffectPool>.instance.ForcePrecache(1013,2);
	}

    public override bool IsUsableAI()
    {
        if (base.IsUsableAI() == false)
            return false;

        // Counts targetable units at or below 50% HP. Three or more always cast, two roll
        // Math.IsInRandom(0.7f, 1f), one rolls with 0.3f, and none never casts.
        int iCount = 0;
        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
        {
            Unit ut = GC.GetCurrentAreaUnit(i);
            
			if (Owner.IsCanTarget(ut, true, true, false, true, false) == false)
            {
                continue;
            }

            if (ut.GetHP() / ut.GetMaxHP() <= 0.5)
            {
                iCount++;
            }
        }

        if (iCount > 2)
        {
            return true;
        }
        else if (iCount > 1)
        {
            return Math.IsInRandom(0.7f, 1f);
        }
        else if(iCount > 0)
        {
            return Math.IsInRandom(0.3f, 1f);
        }


        return false;
    }

    public override bool Active()
    {
        if (base.Active() == false) return false;

        for ( int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i )
        {
            Unit ut = GC.GetCurrentAreaUnit(i);

            if ( Owner.IsCanTarget( ut, true, true, false, true, false ) == false )
            {
                continue;
            }

            AddTarget( ut, null, EPlayEffectPosition.Feet, true, false );
        }

        return true;
    }

    public override bool EnterUnit(Unit ut)
    {
        if (base.EnterUnit(ut) == false) return false;

        ut.SetImmunitySkillDamage(true); // 대상에 무적 부여.
        return true;
    }

    public override bool IsImmunitySkillDamage(Unit ut)
    {
        return true;
    }
    

    protected override void Tick()
    {
        // The index only advances when nothing was removed, so after a successful RemoveTarget the
        // same slot is checked again. A failed removal still moves on, so the loop cannot stall on
        // one entry.
        for (int i = 0; i < Targets.Count;)
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
				if (RemoveTarget(Targets[i].Target)) {
					continue;
				}
            }

            ++i;
        }
    }
}
