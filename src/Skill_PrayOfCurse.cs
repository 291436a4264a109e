/*
 * Applies a timed curse to every unit the owner can target in the current area, lowering attack
 * power and attack speed while each unit stays in the skill's target list. SetParameters turns
 * skill-level formulas into the duration and the two negative ratings. Active attaches a debuff
 * effect to each victim and registers it, the two rating getters report the ratings, and Tick
 * drops each victim once its duration has run out.
 */
using UnityEngine;


/// <summary>
/// curse of pray
/// </summary>
public class Skill_PrayOfCurse : Skill
{
        static readonly string name_DamageRate	= "Skill_PrayOfCurse_DamageRate";
        static readonly string name_ForSeconds	= "Skill_PrayOfCurse_FS";
        static readonly string name_DecAtkRate	= "Skill_PrayOfCurse_DA";
        static readonly string name_DecAtkSpd	= "Skill_PrayOfCurse_DAS";	
	
        CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0.0f);
        CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0.0f);
        CryptoFloat encryptedDecAtkRate = new CryptoFloat(name_DecAtkRate, 0.0f);
        CryptoFloat encryptedDecAtkSpd	= new CryptoFloat(name_DecAtkSpd, 0.0f);
	
    float fDamageRate               { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
    float fForSeconds               { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
    float fDecAtkRate               { get { return encryptedDecAtkRate.value; } set { encryptedDecAtkRate.value = value; } }
    float fDecAtkSpd                { get { return encryptedDecAtkSpd.value; } set { encryptedDecAtkSpd.value = value; } }
	
	int iEffIndex_Damage = 0;
	
	public override void SetParameters( float fSkillLevel )
    {
        base.SetParameters(fSkillLevel);

        fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
        // Table values are positive percentages stored as negative fractions: a Param2 result of
        // 20 becomes -0.2, which GetAddAttackPower_Rating returns.
        fDecAtkRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * -0.01f;
        fDecAtkSpd = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * -0.01f;
		
		int temp = 0;
		// Param4 replaces the damage effect index only when it parses as an integer; otherwise the
		// index stays 0.
		if( int.TryParse( Res_Skill.Param4, out temp ) )
			iEffIndex_Damage = temp;
		
		PrecacheEffect( iEffIndex_Damage, 1 );
		
		Singleton<EffectPool>.instance.ForcePrecache( 1501, 3 );
    }
	
	
    public override float GetAddAttackPower_Rating(Unit ut)
    { return fDecAtkRate; }

    public override float GetAddAttackSpeed_Rating(Unit ut)
    { return fDecAtkSpd; }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI()) return false;

        return Utility.Math.IsInRandom(0.9f, 1.0f);
    }

    public override bool Active()
    {
        if (!base.Active()) return false;

		// Every unit the owner can target with these flags gets its own DebuffAttack effect,
		// attached at the position CreateEffect reports through pos.
		for( int i=0;i<GC.GetCurrentAreaUnitNum();++i )
		{
			Unit ut = GC.GetCurrentAreaUnit(i);
			
			if( Owner.IsCanTarget( ut, false, true, false, true, false ) )
			{
				var pos = EPlayEffectPosition.AttachBone;
				var ef = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.DebuffAttack, ut, out pos );
				AddTarget( ut, ef, pos, true, false );
			}
		}

        return true;
    }

    protected override void Tick()
    {
        // The index advances only when nothing was removed, so after a successful RemoveTarget the
        // entry now at slot i is checked next. With StartTime 10 and fForSeconds 5, a target is
        // dropped on the first tick after Time.time passes 15.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target))
                    continue;
            }
            ++i;
        }
    }
}
