/*
 * Line attack toward the owner's current target that also marks the enemies it hits. Action stores
 * the normalized direction to Owner.unitTarget. Active then checks every living enemy in the area,
 * and SimpleAttackRadius attacks those within fDamageRadius of the point at their own distance
 * along that direction, up to 100 units away. Each damaged victim gets the ElectricShock effect
 * and becomes a target, and Tick removes it after fForSeconds. The two rating getters return
 * negative attack and defense rates.
 */
using UnityEngine;
using Utility;

public class Skill_PassLaser : Skill
{
    public static readonly string name_ForSeconds = "PassLaser_ForSeconds";
    public static readonly string name_DamageRate = "PassLaser_DamageRate";
    public static readonly string name_DamageRadius = "PassLaser_DamageRadius";
    public static readonly string name_DecAttackPowerRate = "PassLaser_DecAttackPowerRate";
    public static readonly string name_DecDefenceRate = "PassLaser_DecDefenceRate";
    
    #region Encypted
    CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
    CryptoFloat encryptedDamageRadius = new CryptoFloat(name_DamageRadius, 0f);
    CryptoFloat encryptedDecAttackPowerRate = new CryptoFloat(name_DecAttackPowerRate, 0f);
    CryptoFloat encryptedDecDefenceRate = new CryptoFloat(name_DecDefenceRate, 0f);
    CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
    
    private float fDamageRate
    {
        get
        {
            return encryptedDamageRate.value;
        }
        set
        {
            encryptedDamageRate.value = value;
        }
    }
    
    private float fDamageRadius
    {
        get
        {
            return encryptedDamageRadius.value;
        }
        set
        {
            encryptedDamageRadius.value = value;
        }
    }
    
    private float fDecAttackPowerRate
    {
        get
        {
            return encryptedDecAttackPowerRate.value;
        }
        set
        {
            encryptedDecAttackPowerRate.value = value;
        }
    }
    
    private float fDecDefenceRate
    {
        get
        {
            return encryptedDecDefenceRate.value;
        }
        set
        {
            encryptedDecDefenceRate.value = value;
        }
    }
    
    private float fForSeconds
    {
        get
        {
            return encryptedForSeconds.value;
        }
        set
        {
            encryptedForSeconds.value = value;
        }
    }
    #endregion
    
	private int iEffIndex_Damage;

    

	/// <summary>
	/// Set by Action and read by SimpleAttackRadius; it keeps the value from the last Action.
	/// </summary>
	Vector3 TargetDir;
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters ( fSkillLevel );
		
		// Param1 is a percentage turned into a fraction; Param2 (radius) and Param3 (duration in
		// seconds) are used as evaluated.
		fDamageRate = (float)MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
		fDamageRadius = (float)MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
		fForSeconds = (float)MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel);
        // Both reduction rates are negated, so a Param4 of 20 becomes -0.2.
        fDecAttackPowerRate = (float)MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel) * -0.01f;
        fDecDefenceRate = (float)MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel) * -0.01f;
		int iValue;
		// A non-integer Param6 keeps the previous index. Only a positive index is precached and
		// played in CalcSkillDamage.
		if ( int.TryParse (Res_Skill.Param6, out iValue) == true )
		{
			iEffIndex_Damage = iValue;
		}
		if ( iEffIndex_Damage > 0 )
		{
			PrecacheEffect ( iEffIndex_Damage, 2 );
		}
		Singleton<EffectPool>.instance.ForcePrecache( 1019, 2 );
	}

	public override void Init ( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		base.Init( rs, InType, strAnim, InOwner, InGC, fSkillLevel );
		TickTime = 0.3f;
		TickTime_AutoAI = 0.3f;
	}

	public override bool IsUsable()
	{
		if ( base.IsUsable () == false )
			return false;
		// A current target is needed, because Action builds the direction from it.
		if ( Owner.unitTarget == null )
			return false;
		return true;
	}

	public override bool IsUsableAI()
	{
		if ( base.IsUsableAI () == false )  
			return false;
		
		return Utility.Math.IsInRandom(0.9f, 1.0f);
	}

	public override void Action ()
	{
		if ( Owner.unitTarget == null )
			return;
		// This is the direction from the owner's feet to the target's feet. If the two coincide,
		// Normalize gives a zero vector, and every victim is then tested against the owner's own
		// position.
		TargetDir = Owner.unitTarget.GetFeetPosition () - Owner.GetFeetPosition ();
		TargetDir.Normalize ();;
		base.Action ();
	}

	public override bool Active()
	{
		if ( base.Active () == false )
			return false;		

		for ( int i=0; i<GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit utTarget = GC.GetCurrentAreaUnit(i);
			// Any other team index counts as an enemy, and dead units are skipped.
			if ( Owner.GetTeamIndex () != utTarget.GetTeamIndex () && utTarget.isDied == false )
				SimpleAttackRadius( Owner, utTarget, this, Owner.GetFeetPosition(), 100.0f, fDamageRadius );
		}
		
		return true;
	}

	public override bool CalcSkillDamage ( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
	{
		// Damage is scaled first; the hit effect then plays at the victim's Bip001 position when
		// an index is configured.
		fDamage = fDamage * GetSkillDamageRate_AddedProperty ( Victim, fDamageRate, out iStep ) ;
		if ( iEffIndex_Damage > 0 )		
		{
			Effect aniEff = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, Victim.thisGameObject, true );
			if ( aniEff != null )
			{
				aniEff.PlayEffect ( Victim.GetBip001Position() );
			}
		}
		EPlayEffectPosition eFeetPos;
		Effect FX_Buff = Singleton<EffectPool>.instance.CreateEffect( EffectNumber.eFX.ElectricShock, Victim, out eFeetPos);
		// The victim joins Targets with the new shock effect, which starts the expiry that Tick
		// checks.
		AddTarget ( Victim, FX_Buff, eFeetPos, true );
		return true;
	}

    public override float GetAddDefense_Rating(Unit ut)
    {
        // Both getters return the same negative rate for any unit passed in.
        return fDecDefenceRate;
    }
    
    public override float GetAddAttackPower_Rating(Unit ut)
    {
        return fDecAttackPowerRate;
    }
	
	private void SimpleAttackRadius(Unit Attacker, Unit Victim, Skill sk, Vector3 vPoint, float fMaxDist, float fRadius)
	{
		Vector3 	vTargetPos = Vector3.zero;
		// The victim's straight-line distance from vPoint is laid along TargetDir, so a victim 10
		// units away is tested against the point 10 units down the line.
		float 		fOrigDist = Vector3.Distance(vPoint, Victim.GetFeetPosition ());
		// Victims beyond fMaxDist (100 when called from Active) are not tested.
		if ( fOrigDist > fMaxDist )
			return;
		
		vTargetPos = vPoint + TargetDir * fOrigDist;
		if ( Victim.IsInRadius ( vTargetPos, fRadius ) )
		{
			// The attack uses Owner and this skill, not the Attacker and sk arguments.
			GC.Attack ( Owner, Victim, this );
		}
	}

	protected override void Tick ()
	{
		// A successful RemoveTarget re-checks the same index. A failed one advances i, so the loop
		// always ends.
		for ( int i=0; i<Targets.Count; )
		{
			if ( Targets[i].StartTime + fForSeconds < Time.time )
			{
				if ( RemoveTarget( Targets[i].Target ) == true )
					continue;
			}
			
			++i;
		}
	}
}
