using System;
using Utility;
using UnityEngine;
using ClientNet;


public class Skill_PassiveDamageShield : Skill
{
	public float fForSeconds;
	
	/// <summary>
	/// Both CryptoFloats share one name string; TbShieldRate holds the level value and fShieldRate
	/// the value in force right now.
	/// </summary>
	CryptoFloat	encryptedTbShieldRate = new CryptoFloat(name_ShieldRate, 0f);
	CryptoFloat	encryptedShieldRate = new CryptoFloat(name_ShieldRate, 0f);
	static readonly string name_ShieldRate = "Skill_ManaUpAllyDead";
	float TbShieldRate { get { return encryptedTbShieldRate.value; } set { encryptedTbShieldRate.value = value; } }
	float	fShieldRate { get { return encryptedShieldRate.value; } set { encryptedShieldRate.value = value; } }
	private bool bCheck;

	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		TbShieldRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );

	}
	public override void Init (ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		fShieldRate = 0;
		bCheck = false;
	}
	
	public override void Action ()
	{
	}
	
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}
	public override bool TakeDamage (Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical,
									 Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		// The shield only re-arms once the skill's remaining time has run out; hits during an
		// active window reuse the current rate without restarting it.
		if(GetSkillRemainTime() <= 0)
		{
			fShieldRate = TbShieldRate;
			StartTime = Time.time;
			bCheck = true;
		}
		float value = fShieldRate;
		if(value > 0)
		{
			// The reduction is taken from the original damage, not the already-modified one, so a
			// 30% rate on 100 original lowers the running damage by 30 whatever earlier skills
			// did.
			fDamage = fDamage - fOriDamage * value; 
		}
		return true;
	}
			
	protected override void Tick ()
	{
		// Once the window of fForSeconds has passed, the rate drops to 0 until the next hit
		// re-arms it in TakeDamage.
		if(bCheck && (StartTime + fForSeconds) < Time.time)
		{
			fShieldRate = 0;
			bCheck = false;
		}
	}	
}
public class Skill_PertificationResist : Skill
{
	enum ETargetType
	{
		ALL = 0,
		OWNER = 1,
	}
	
	ETargetType TargetType;
	
	CryptoFloat encryptedIncRate = new CryptoFloat( name_Rate, 0f );

	static readonly	string		name_Rate = "PertificationResist";
	float		fIncRate { get { return encryptedIncRate.value; } set { encryptedIncRate.value = value; } }

	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		fIncRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		// TargetType is only ever set here, to OWNER when Param4 is empty; otherwise it keeps its
		// default of ALL.
		if (string.IsNullOrEmpty(Res_Skill.Param4)) {
			TargetType = ETargetType.OWNER;
		}
	}
	public override void Init (ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		// Init reads TargetType, so it relies on SetParameters having run first; only the ALL mode
		// ticks, to keep area units in the target list.
		if (TargetType == ETargetType.ALL) {
			TickTime = 0.5f;                              
		} else {
			TickTime = 0;
		}
		
		TickTime_AutoAI = 0;
	}
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}	
	public override void Action ()
	{
	}
	public override bool IsUsable ()
	{
		return true;
	}		
	public override bool IsUsableAI ()
	{
		return true;
	}	
	public override float GetAddResistPetrifaction_Value (Unit ut)
	{
		return fIncRate;
	}
	
    protected override void Tick()
    {
        if (owner.isDied)
        {
            RemoveAllTargets();
            return;
        }

		// Every unit in the area is checked each tick: targetable ones are added once, and ones
		// that stop qualifying are removed.
		for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++) {
			var ut = GC.GetCurrentAreaUnit (i);
			var find_target = FindTarget (ut);
			if (Owner.IsCanTarget (ut, true, true, false, true)) {
				if (find_target == null) {
					AddTarget( ut, null, EPlayEffectPosition.Feet, false );
				}
			}
			else {
				if(find_target != null)
				{
					RemoveTarget(ut);
				}
			}
		}
    }
}
public class Skill_Phynix : Skill_ArrowRain 
{
	protected override void PlayAreaEffect ()
	{
		if ( iEffectFall > 0 ) {
			Effect fx = Singleton<EffectPool>.instance.GetEffect( iEffectFall, null, false);
			if( fx == null )
				return;
			fx.PlayEffect( Owner.GetFeetPosition() );
			
			Vector3	trans = Vector3.zero;
			int		cnt = 0;
			for (int i = 0; i < GC.GetCurrentAreaUnitNum(); i++) {
				var unit = GC.GetCurrentAreaUnit( i );
				if ( !Owner.IsCanTarget( unit, false, false, false, true ) )
					continue;
				trans += unit.GetFeetPosition();
				cnt++;
			}
			// The effect faces the average feet position of all valid targets, flattened to the
			// owner's height so it does not tilt; with none it uses the owner's facing.
			if ( cnt > 0 ) {
				trans /= cnt;
				trans.y = Owner.GetFeetPosition().y;
				fx.cachedTransform.LookAt( trans );
			}
			else {
				fx.cachedTransform.forward = Owner.tr.forward;
			}
		}
	}
}
public class Skill_PiercingBothsides : Skill
{
	CryptoFloat encrypted_fIncDamageRate = new CryptoFloat(name_IncDamageRate, 0f);
	CryptoFloat encrypted_fDecDamageRate = new CryptoFloat(name_DecDamageRate, 0f);

	static readonly	string name_IncDamageRate = "Skill_PiercingBothsides_IncDamageRate";
	static readonly	string name_DecDamageRate = "Skill_PiercingBothsides_DecDamageRate";

	float fIncDamageRate { get { return encrypted_fIncDamageRate.value; } set { encrypted_fIncDamageRate.value = value; } }
	float fDecDamageRate { get { return encrypted_fDecDamageRate.value; } set { encrypted_fDecDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);

		fIncDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		fDecDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;
	}

	public override void Init (ResSkill rs,ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0;
		TickTime_AutoAI = 0;
	}

	public override void Action ()
	{
		
	}
	public override bool IsUsable ()
	{
		return true;
	}
	public override bool IsUsableAI ()
	{
		return true;
	}
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}
	public override bool PreAttack (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, 
									ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage,ref int iStep)
	{
		if (bPiercing) {
			// Outgoing piercing hits gain a share of the original damage, e.g. 100 original at 20%
			// adds 20.
			fDamage = fDamage + fOrigDamage * fIncDamageRate;
		}
		
		return true;
	}
	public override bool TakeDamage (Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, 
									 Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		if (bPiercing) {
			// This adds rather than subtracts, so a reduction needs a negative Param2 in the
			// table.
			fDamage = fDamage + fOriDamage * fDecDamageRate;
		}
		return true;
	}
}
public class Skill_PiercingChange : Skill_CriticalChange
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Victim == Owner)
			return true;

		// Only plain attacks count: a null skill, or one that is not a skill attack, can trigger
		// this.
		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing) {
				DoAction (Attacker);				
			}
		}
		return true;
	}	
}
public class Skill_PiercingDamageUp : Skill
{
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	static readonly	string name_DamageRate = "Skill_PiercingDamageUp";
	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }

	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
	}
	public override void Action ()
	{
		
	}
	public override bool IsUsable ()
	{
		return true;
	}
	public override bool IsUsableAI ()
	{
		return true;
	}		
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}
	public override bool PreAttack (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, 
									ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage,ref int iStep)
	{
		if ( bPiercing ) {
			fDamage = fDamage + fOrigDamage * fDamageRate;
		}
		return true;
	}
}
public class Skill_PiercingDebuffTransfer : Skill_DebuffTransfer
{
	public override bool PostAttack (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, 
									 bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Attacker != Owner || bEvasion)
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if ( bPiercing ) {
				DoAction (Attacker, Victim);
			}
		}
		return true;
	}

}

public class Skill_PiercingIgnore : Skill
{
	CryptoFloat encryptedRate = new CryptoFloat (name_Rate, 0f);
	static readonly string	name_Rate = "Skill_PiercingIgnore";

	protected float  fRate { get { return encryptedRate.value; } set { encryptedRate.value = value; } }

	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		// The negative factor makes fRate negative, so the returned defense bonus lowers the
		// enemy's defense.
		fRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * -0.01f;
	}

	public override void Init (ResSkill rs,ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);

		TickTime = 0;
		TickTime_AutoAI = 0;
	}

	public override void Action ()
	{
		
	}

	public override bool IsUsable ()
	{
		return true;
	}

	public override bool IsUsableAI ()
	{
		return true;
	}

	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}

	public override bool IsSkillAttack ()
	{
		return false;
	}

	public override float GetAddEnemyDefense (Skill sk, Unit utEnemy)
	{
		// Piercing is clamped to 0..1 before scaling, e.g. defense 500, piercing 0.4 and a 50%
		// rate give -100.
		float piercing = Mathf.Clamp( Owner.GetPiercing(), 0, 1.0f );
		return utEnemy.GetDefense() * piercing * fRate;
	}
}

public class Skill_PiercingMPDown : Skill_CriticalMPDown
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Victim != Owner) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			// IsInRandom gates each proc on fRate, so a piercing plain hit drains mana only some
			// of the time.
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				Attacker.AddMana (-fManaDrain, this);
			}
		}
		return true;
	}	
}

public class Skill_PiercingPiercing : Skill_Criticalcritical
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Victim != Owner) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				fSkillActive = 1;
			}
		}
		return true;
	}		
}
public class Skill_PiercingRecovery : Skill_CriticalRecovery
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Victim != Owner) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				// Heal is delayed by a coroutine and sized from the damage just taken.
				StartCoroutine (DelayHeal (Owner, fDamage));
				if ( fRemoveCount > 0 )
				{
					Victim.RemoveDebuff_Random( (int)fRemoveCount );
				}
			}
		}
		return true;
	}		
}
public class Skill_PiercingReflect : Skill_CriticalReflect
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Owner != Victim) 
			return true;

		if ( sk == null || !sk.IsSkillAttack () ) {
			if (bPiercing) {
				// The reflected part is taken from the final damage, after every reduction, and
				// sent back through TakeDamage with fresh flags so it is never counted as real,
				// evaded or piercing.
				float reflectDamage = fDamage * fDamageRate;
				bool bRealDamage = false;
				bool bEvasionReflect = false;
				bool bPiercingReflect = false;
				float fo = reflectDamage;
				// fo is passed as the original damage so later skills see the reflected amount as
				// the base.
				Attacker.TakeDamage ( Owner, ref reflectDamage, ref bRealDamage, ref bEvasionReflect, ref bPiercingReflect, this, ref fo );
			}
		}
		return true;
	}		
}

public class Skill_PiercingShield : Skill_CriticalShield
{
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{
		if (Owner != Victim) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				CreateShield ();
			}
		}
		return true;
	}		
}
public class Skill_PietcingDamageUp : Skill_CriticalDamageUp
{
	public override bool PreAttack (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, 
									ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage,ref int iStep)
	{
		//IsCritical == false 일떼도 실행되야 함.
		if (Attacker != Owner) 
			return true;

		if (sk == null || !sk.IsSkillAttack()) {
			if (bPiercing && Utility.Math.IsInRandom (fRate, 1)) {
				fDamage = fDamage + fOrigDamage * fDamageRate;
			}
		}
		return true;
	}		
}
public class Skill_Pillaroffire : Skill
{
	int		iEffectDamage = 0;
	
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
	
	static readonly	string name_DamageRate = "Skill_Pillaroffire_DamageRate";
	static readonly	string name_TickSeconds = "Skill_Pillaroffire_TickSeconds";
	static readonly	string name_ForSeconds = "Skill_Pillaroffire_Seconds";
	float fDamageRate { get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fTickSeconds { get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
	
	public override void SetParameters(float fSkillLevel)
	{
		base.SetParameters(fSkillLevel);
		
		fDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel ) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel );
		// The tick interval keeps its fractional part, so a table value of 1.5 gives 1.5.
		fTickSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );
		int a;
		if (int.TryParse (Res_Skill.Param4, out a)) {
			iEffectDamage = a;
		}
		PrecacheEffect( iEffectDamage , 1 );
	}
	
	public override bool Active ()
	{
		if (!base.Active ())
			return false;
		
		for (int j = 0; j < GC.GetCurrentAreaUnitNum(); j++)
		{
			var ut = GC.GetCurrentAreaUnit(j);
			if (!Owner.IsCanTarget( ut, false, true, false, false))
				continue;
			
			var effectFX = Singleton<EffectPool>.instance.GetEffect(iEffectDamage, ut.thisGameObject, true);
			AddTarget(ut, effectFX, EPlayEffectPosition.Feet, true);
		}
		return true;
	}
	
	protected override void Tick ()
	{
        bool bRealDamage = false;
        bool bEvasion = false;
        bool bPiercing = false;		
		int i = 0;
		// Targets is walked by index with no for-loop increment: i only advances when the current
		// entry stays, so a removal does not skip the next target.
		while (i < Targets.Count) {
			var ut = Targets[i].Target;
			if (Targets[i].TickTime + fTickSeconds <= Time.time)
			{
				// Damage per tick is the DoT base from GC times the rate, e.g. a base of 200 at
				// 35% gives 70.
				float fDamage = GC.GetDoT( Owner, Targets[i].Target) * fDamageRate;
                float fo = fDamage;
				// TickTime advances by exactly one interval instead of jumping to now, so a late
				// frame still yields one tick per interval over time.
				Targets[i].TickTime += fTickSeconds;
				
				Targets[i].Target.TakeDamage(Owner, ref fDamage, ref bRealDamage, ref bEvasion, ref bPiercing, this, ref fo);
			}

			// A result of 0 from SmartIterator leaves i unchanged and runs no expiry check for
			// this entry on this pass.
			int arr = SmartIterator( ut );
			if( arr == 0 )
			{}
			else if ( Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget( Targets[i].Target ) == true )
			{ }
			else
			{
				i++;
			}
		}
	}
	
	public override bool IsUsableAI ()
	{
		if (!base.IsUsableAI ()) {
			return false;
		}
		// AI use gets a random 90% chance on top of the base checks.
		return Utility.Math.IsInRandom (0.9f);
	}
}
public class Skill_Plague : Skill
{
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	CryptoFloat encryptedDecDamageRate = new CryptoFloat(name_DecDamageRate, 0f);
	CryptoFloat encryptedReflectDamageRate = new CryptoFloat(name_ReflectDamageRate, 0f);
	
	static readonly	string name_ForSeconds	= "Plague_FS";
	static readonly	string name_DecDamageRate 	= "Plague_DecDamageRate";
	static readonly	string name_ReflectDamageRate 	= "Plague_ReflectDamageRate";
	
	/// <summary>
	/// These defaults are kept unless Param4 to Param6 parse as integers; a value of 0 or below
	/// skips both precache and play.
	/// </summary>
	int iEffIndex_Active	= 3330;
	int iEffIndex_Damage	= 2053;
	int iEffIndex_Taunts	= 1033;
	
	float fForSeconds 	{ get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fDecDamageRate 	{ get { return encryptedDecDamageRate.value; } set { encryptedDecDamageRate.value = value; } }
	float fReflectDamageRate 	{ get { return encryptedReflectDamageRate.value; } set { encryptedReflectDamageRate.value = value; } }
	
	public override void	SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		// The negative factor means a positive table value gives a negative fDecDamageRate, so
		// subtracting it in TakeDamage raises the damage taken.
		fDecDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * -0.01f;
		fReflectDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel ) * 0.01f;
		int a = 0;
		if (int.TryParse (Res_Skill.Param4, out a)) {
			iEffIndex_Damage = a;
		}
		if( iEffIndex_Damage > 0 )
			PrecacheEffect( iEffIndex_Damage , 2 );
		if (int.TryParse (Res_Skill.Param5, out a)) {
			iEffIndex_Active = a;
		}
		if( iEffIndex_Active > 0 )
			PrecacheEffect( iEffIndex_Active, 1 );
		if (int.TryParse (Res_Skill.Param6, out a)) {
			iEffIndex_Taunts = a;
		}
		if( iEffIndex_Taunts > 0 )
			PrecacheEffect( iEffIndex_Taunts, 3 );
	}
	
	public override bool IsUsableAI ()
	{
		if ( !base.IsUsableAI ()) {
			return false;
		}
		return Utility.Math.IsInRandom (0.9f);
	}
	
	public override bool IsUsable ()
	{
		if ( !base.IsUsable ()) {
			return false;
		}
		for (int j = 0; j < GC.GetCurrentAreaUnitNum(); j++)
		{
			var ut = GC.GetCurrentAreaUnit(j);
			// The skill can only be used while at least one unit in the area is a valid target.
			if (Owner.IsCanTarget( ut, false, true, false, true))
				return true;
		}
		return false;
	}
	
	public override bool Active ()
	{
		if (!base.Active())
			return false;
		
		Effect fx = null;
		if( iEffIndex_Active > 0 )
			fx = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Active, Owner.thisGameObject, true );
		AddTarget(Owner, fx, EPlayEffectPosition.Feet, true);
		
		return true;
	}
	
	public override bool TakeDamage (Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, 
									 Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly)
	{
		if ( Owner == Victim ) {
			fDamage = fDamage - fOriDamage * fDecDamageRate;
		}
		return true;
	}
	
	public override bool PostTakeDamage (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, 
		                                 bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage)
	{
		// Evaded hits and ones that did no damage reflect nothing.
		if ( !bEvasion && Owner == Victim && fDamage > 0 ) {
			float reflectDamage = fDamage * fReflectDamageRate;
			float fo = reflectDamage;
			
			
			bool bRealDamage = false;
			bool bEvasionReflect = false;
			bool bPiercingReflect = false;
			Attacker.TakeDamage ( Owner, ref reflectDamage, ref bRealDamage, 
							    	ref bEvasionReflect, ref bPiercingReflect, this, ref fo );
			
			if ( iEffIndex_Damage > 0 ) {
				Effect fx = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Damage, Victim.thisGameObject, true );
				if( fx != null )
					fx.PlayEffect( Victim.GetBip001Position() );
			}
		}
		
		return true;
	}
	
	protected override void Tick ()
	{
		// A dead owner drops every target at once so no taunt or reflect stays behind.
		if (owner.isDied)
		{
			RemoveAllTargets();
			return;
		}
		
		int i = 0;
		while( i < Targets.Count )
		{
			var unit = Targets[i].Target;
			if ( unit == Owner ) {
				// The owner taunts at most once per second while the skill lasts.
				if( Targets[i].TickTime + 1 < Time.time ) {
					Targets[i].TickTime = Time.time;
					Owner.TryTaunt();
				}
			}
			
			// RemoveTarget must succeed before the index is held; if it fails, i moves on so the
			// loop cannot stall.
			if ( Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget( Targets[i].Target ) == true )
			{}
			else
			{
				i++;
			}
		}
	}
}
public class Skill_PoisonNormalattack : Skill
{
	CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0f);
	CryptoFloat encryptedTickSeconds = new CryptoFloat(name_TickSeconds, 0f);
	CryptoFloat encryptedDamageRate = new CryptoFloat(name_DamageRate, 0f);
	CryptoFloat encryptedMaxDamageVal = new CryptoFloat(name_MaxDamageVal, 0f);
	
	static readonly string name_ForSeconds		= "Skill_PoisonNormalattack_ForSeconds";
	static readonly string name_TickSeconds	= "Skill_PoisonNormalattack_TickSeconds";
	static readonly string name_DamageRate		= "Skill_PoisonNormalattack_DamageRate";
	static readonly string name_MaxDamageVal	= "Skill_PoisonNormalattack_MaxDamageVal";	
	int iEffIndex_Poison	= 1017;
	
	float fForSeconds 	{ get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	float fTickSeconds 	{ get { return encryptedTickSeconds.value; } set { encryptedTickSeconds.value = value; } }
	float fDamageRate 	{ get { return encryptedDamageRate.value; } set { encryptedDamageRate.value = value; } }
	float fMaxDamageVal	{ get { return encryptedMaxDamageVal.value; } set { encryptedMaxDamageVal.value = value; } }
	
	public override void SetParameters (float fSkillLevel)
	{
		base.SetParameters (fSkillLevel);
		fTickSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param1, fSkillLevel );
		fDamageRate = (float)MathEvaluator.Evaluate( Res_Skill.Param2, fSkillLevel ) * 0.01f;
		fForSeconds = (float)MathEvaluator.Evaluate( Res_Skill.Param3, fSkillLevel );
		fMaxDamageVal = (float)MathEvaluator.Evaluate( Res_Skill.Param4, fSkillLevel );
		int a = 0;
		if (int.TryParse (Res_Skill.Param5, out a)) {
			iEffIndex_Poison = a;
		}
		if( iEffIndex_Poison > 0 )
			Singleton<EffectPool>.instance.ForcePrecache( iEffIndex_Poison, 1 );
	}
	
	public override void Init (ResSkill rs,ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel)
	{
		base.Init (rs, InType, strAnim, InOwner, InGC, fSkillLevel);
		TickTime = 0.3f;
		TickTime_AutoAI = 0;
	}
	
	public override void Action ()
	{
		
	}
	public override bool IsUsable ()
	{
		return true;
	}
	public override bool IsUsableAI ()
	{
		return true;
	}
	protected override void StartSkill ()
	{
		AddTarget( Owner, null, EPlayEffectPosition.Feet, true );
	}
	public override bool IsSkillAttack ()
	{
		return false;
	}
	public override bool PostAttack (Unit Attacker, Unit Victim, float fDamage, bool IsCritical, 
									 bool bEvasion, bool bPiercing, Skill sk,float fOrigDamage)
	{		
		if (Owner != Attacker)
			return true;
		
		if (sk == null || !sk.IsSkillAttack()) {
			// Each plain attack by the owner adds the victim to the list, and EnterUnit then
			// attaches the poison effect to it.
			AddTarget( Victim, null, EPlayEffectPosition.Feet, true );
		}
		return true;
	}
	public override bool EnterUnit (Unit ut)
	{
		if (!base.EnterUnit (ut))
			return false;
		
		// The owner is a target too, kept so the skill stays active, but never receives the effect
		// or damage.
		if ( Owner != ut ) {
			var find = FindTarget( ut );
			if ( find != null ) {
				Effect fx = Singleton<EffectPool>.instance.GetEffect( iEffIndex_Poison, ut.thisGameObject, true, false, true, 0, fForSeconds );
				if( fx != null ) {
					fx.PlayEffect( ut.GetBip001Position() );
					find.SkillEffect = fx;
				}
			}
		}			
		return true;
	}
	
	protected override void Tick()
	{
		int i = 0;
		while (i < Targets.Count) {
			if ( Owner != Targets[i].Target ) {
				var unit = Targets[i].Target;
				
				if (Targets[i].TickTime + fTickSeconds < Time.time)
				{
					// Each tick takes a share of the target's max HP, capped at fMaxDamageVal,
					// e.g. 10000 HP at 5% is 500, limited to 300 if that is the cap.
					float fDamage = (float)Targets[i].Target.GetMaxHP() * fDamageRate;
					fDamage = Mathf.Min( fMaxDamageVal, fDamage );
					float fo = fDamage;
					bool bRealDamage = false;
					bool bEvasion = false;
					bool bPiercing = false;
					Targets[i].TickTime += fTickSeconds;
					Targets[i].Target.TakeDamage(Owner, ref fDamage, ref bRealDamage, ref bEvasion, ref bPiercing, this, ref fo );
				}
				// After a 0 from SmartIterator the loop repeats without moving i; after a removal
				// it also holds i because the list has shifted down.
				if( SmartIterator(unit) == 0 )
				{
					continue;
				}
				else if ( Targets[i].StartTime + fForSeconds < Time.time ) {
					RemoveTarget( Targets[i].Target );
					continue;
				}
				
			}
			// The owner's entry and still-running targets advance the index here.
			i++;
		}
	}	
}
