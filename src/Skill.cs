/*
 * Runs one skill attached to a unit as a Unity component. Init stores the skill's resource data,
 * owner and game controller, and must run before Start. Start and OnEnable then launch two
 * coroutines. One periodically tries automatic use, going through IsUsable, IsUsableAI and then
 * Action. The other runs the per-skill Tick. Each coroutine ends through DisableSkill, which
 * deactivates the GameObject. Each affected unit is tracked as a TargetElement drawn from a static
 * pool shared by every skill. AddTarget and RemoveTarget keep that list, the pool and the unit's
 * buffer list (EnterUnit/LeaveUnit) in step. Static two-slot arrays, indexed by team, hold leader
 * points and global cooldown end times shared by all skills of a team.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill : MonoBehaviour
{
	/// <summary>
	/// Action branches on this value: Ultimate adds a leader point and starts the team's ultimate
	/// cooldown, Leader resets the team's leader points, and every other type starts the team's
	/// global cooldown when bSetGlobalCoolTime is set.
	/// </summary>
	public enum ESkillType
	{
		Normal,
		Ultimate,
		Race,
		Leader,
		Hero
	};

	/// <summary>
	/// AddTarget plays the effect itself, at the matching unit position, only for Feet, Bip001 and
	/// Center; with AttachBone it leaves the passed effect as it is.
	/// </summary>
	public enum EPlayEffectPosition
	{
		Feet,
		Center,
		Bip001,
		AttachBone,
	};

	/// <summary>
	/// IsUsable resets Reason_CannotUse to Normal on every call and sets NoTarget before each scan
	/// for a targetable unit.
	/// </summary>
	public enum Reason
	{
		Normal,
		FarTarget,
		NoTarget,
	};

	public Skill.ESkillType Type = Skill.ESkillType.Normal;

	/// <summary>
	/// One record per unit this skill affects. StartTime and TickTime both begin at the entry time,
	/// and Skill.Update shifts both forward while the skill is paused.
	/// </summary>
	public class TargetElement
	{
		public Unit Target;						// 상대
		public Effect SkillEffect;				// 파괴의 스킬 이팩트용
		public Skill.EPlayEffectPosition ePEP;	// 이팩트 플레이 위치
		public float StartTime;					// 최초 진입 시간

		public float TickTime;					// 틱 타임을 위한 시간

		public int iOverlapCount;				// 중첩수 (index 1부터 시작)

		/// <summary>
		/// Unlike Set, the constructor accepts a starting overlap count, which defaults to 1.
		/// </summary>
		public TargetElement( Unit ut, Effect mEffect, float t, int InOverlap = 1, Skill.EPlayEffectPosition pep = EPlayEffectPosition.AttachBone )
		{
			Target = ut;
			SkillEffect = mEffect;
			ePEP = pep;
			StartTime = t;
			TickTime = t;
			iOverlapCount = InOverlap;
		}

		/// <summary>
		/// Used by the pool to recycle a record; the overlap count always goes back to 1.
		/// </summary>
		public void Set( Unit ut, Effect mEffect, float t, Skill.EPlayEffectPosition pep = EPlayEffectPosition.AttachBone )
		{
			Target = ut;
			SkillEffect = mEffect;
			ePEP = pep;
			StartTime = t;
			TickTime = t;
			iOverlapCount = 1;
		}
	}

	// Target풀
	public class TargetElementPool
	{
		/// <summary>
		/// Number of empty slots created the first time Get finds the pool empty.
		/// </summary>
		private static int InitCount = 50;
		/// <summary>
		/// Static, so one list serves every Skill instance; a slot counts as free only when both
		/// its Owner and its element's Target are null.
		/// </summary>
		private static List<PoolElement> Pool = new List<PoolElement>();
		private class PoolElement
		{
			public Skill Owner;
			public Skill.TargetElement Element;

			public PoolElement( Skill InOwner, Unit ut, Effect mEffect, float t )
			{
				Owner = InOwner;
				Element = new Skill.TargetElement( ut, mEffect, t );
			}

			public void Set( Skill InOwner, Unit ut, Effect mEffect, float t )
			{
				Owner = InOwner;
				Element.Set( ut, mEffect, t );
			}
		};

		// 풀에 Element를 요청

		public static Skill.TargetElement Get( Skill Owner, Unit ut, Effect mEffect, float t )
		{
			// Lazy fill: the first request adds 50 empty slots. Later Reset calls only clear
			// slots, so this fill happens once unless the list is emptied elsewhere.
			if( Pool.Count == 0 )
			{
				for( int i=0; i<InitCount; ++i )
				{
					Pool.Add( new PoolElement( null, null, null, 0f ) );
				}
			}
			for( int i=0; i<Pool.Count; ++i )
			{
				// 비어있는 녀석이면,
				if( Pool[ i ].Owner == null && Pool[ i ].Element.Target == null )
				{
					// Reuses the same TargetElement object, so no allocation happens while free
					// slots remain.
					Pool[ i ].Set( Owner, ut, mEffect, t );
					return Pool[ i ].Element;
				}
			}

			// 비어있는 공간을 찾지 못한경우
			// 오류는 아니다. 아직 널널한 상황인 것.
			Pool.Add( new PoolElement( Owner, ut, mEffect, t ) );
			// The list only grows; slots are never removed, only cleared by Put, PutAll or Reset.
			return Pool[ Pool.Count - 1 ].Element;
		}

		// 풀에 Element를 반환
		public static void Put( Skill Owner, Unit ut )
		{
			// Clears only the first slot matching both owner and unit. Clearing resets the shared
			// element object itself, so any list still holding it sees Target become null.
			for( int i=0; i<Pool.Count; ++i )
			{
				if( Pool[ i ].Owner == Owner && Pool[ i ].Element.Target == ut )
				{
					Pool[ i ].Set( null, null, null, 0f );
					break;
				}
			}
		}

		// 풀에 Element를 반환
		public static void PutAll( Skill Owner )
		{
			// Frees every slot owned by this skill, for any target.
			for( int i=0; i<Pool.Count; ++i )
			{
				if( Pool[ i ].Owner == Owner )
				{
					Pool[ i ].Set( null, null, null, 0f );
				}
			}
		}

		// 벡터를 리셋한다.
		public static void Reset()
		{
			// Clears every slot regardless of owner.
			for( int i=0; i<Pool.Count; ++i )
			{
				Pool[ i ].Set( null, null, null, 0f );
			}
		}
	};

	/// <summary>
	/// Default seconds passed to SetGlobalUltimateCoolDownTime; Action uses it after an ultimate.
	/// </summary>
	protected const float GlobalUltimateCoolDownTime = 2f;
	/// <summary>
	/// Default seconds passed to SetGlobalCoolDownTime for Leader and other non-ultimate types.
	/// </summary>
	protected const float GlobalCoolDownTime = 1f;
	/// <summary>
	/// Init sets this to true; when cleared, Action skips the team global cooldown for Leader and
	/// default-type skills.
	/// </summary>
	protected bool bSetGlobalCoolTime = true;
	/// <summary>
	/// AddTarget refuses to apply a skill with this flag to a unit whose iBlockEternallyBuff is
	/// above 0.
	/// </summary>
	public bool isEternallyBuff { get { return Res_Skill.isEternallyBuff > 0; } }
	
	/// <summary>
	/// Lets OnEnable tell a re-enable apart from the first enable, which happens before Start.
	/// </summary>
	private bool bIsStarted = false;
	public ResSkill Res_Skill = null;
	protected Unit Owner = null;
	protected GameController GC = null;
	protected int Index = 0;

	public ResSkill.eBuffType buffType { get { return Res_Skill.BuffType; } }

	public string AniName;

	// Common
	protected bool bIsNeedTick = false;

	protected bool bIsAutoAI = false;
	protected bool bIsAutoSkill = false;
	protected float TickTime;		// 타격 딜레이
	protected float TickTime_AutoAI;		// 자동사용시 Tick 딜레이
	public float StartTime = 0f;

	/// <summary>
	/// Active target records, all taken from TargetElementPool; every removal path also returns the
	/// slot to the pool.
	/// </summary>
	protected List<TargetElement> Targets = new List<TargetElement>();

	public Unit owner { get { return Owner; } }
	
	protected bool bIsDisable = false;
	protected bool bIsPause = false;					// 위치 관계상 멈췄는지 체크.
	public bool isPause { get { return bIsPause; } }

	/// <summary>
	/// True while a positive TickTime means the Tick coroutine runs.
	/// </summary>
	public bool isTickRoutinue { get { return TickTime > 0f; } }

	/// <summary>
	/// Start and OnEnable clear this; derived code can read it only through the protected getter.
	/// </summary>
	public bool bIsDeactive { protected get; set; }

	public int Priority { get { return Res_Skill.Priority; } }

	/// <summary>
	/// Diagnostic result of the last IsUsable call.
	/// </summary>
	public Skill.Reason Reason_CannotUse = Skill.Reason.Normal;

	public ECharacterAction CharacterAction = ECharacterAction.Idle;

	static readonly string name_SkillLevel		= "Skill_Level";
	protected CryptoFloat cryptoLevel = new CryptoFloat(name_SkillLevel, 0);
	public float level { get { return cryptoLevel.value; } set { cryptoLevel.value = value; } }

	public static readonly string name = "Skill_";
	public static readonly string MyLeaderSkillPoint = "MyLeaderSkillPoint";
	public static readonly string EnemyLeaderSkillPoint = "EnemyLeaderSkillPoint";
	/// <summary>
	/// Two entries indexed by team index, 0 and 1, shared by every skill of that team; the two
	/// arrays below use the same indexing.
	/// </summary>
	protected static CryptoFloat[] encryptedfLeaderSkillPoint = new CryptoFloat[2]{ new CryptoFloat (MyLeaderSkillPoint, 0), new CryptoFloat (EnemyLeaderSkillPoint, 0) };

	protected static float[] s_fGlobalUltimateCoolDownEndTime = new float[ 2 ];	// 광역궁극기를 사용한 쿨타임

	protected static float[] s_fGlobalCoolDownEndTime = new float[ 2 ];			// 글로벌 쿨타임은 1초입니다

	/// <summary>
	/// Called by Action after a Leader skill fires, so the team must charge up again.
	/// </summary>
	public static void ResetLeaderSkillPoint(int iTeamIndex)
	{
		encryptedfLeaderSkillPoint[iTeamIndex].value = 0;
	}

	protected static void AddLeaderSkillPoint( int iTeamIndex )
	{
		// Adds one point and clamps to [0, LeaderSkillMaxPoint]; reading through
		// GetLeaderSkillPoint truncates to an int first. With a maximum of 5, a team at 5 stays at
		// 5.
		encryptedfLeaderSkillPoint[ iTeamIndex ].value = Mathf.Clamp( GetLeaderSkillPoint( iTeamIndex ) + 1, 0, Utility.Game.LeaderSkillMaxPoint );
	}

	public static int GetLeaderSkillPoint( int iTeamIndex )
	{
		return (int) encryptedfLeaderSkillPoint[ iTeamIndex ].value;
	}

	public static bool IsMaxLeaderSkillPoint( int iTeamIndex )
	{
		// Compares the truncated point value, so a team is full only once the integer part reaches
		// the maximum.
		int iPointValue = (int) encryptedfLeaderSkillPoint[ iTeamIndex ].value;
		return iPointValue >= Utility.Game.LeaderSkillMaxPoint;
	}

	protected static void SetGlobalUltimateCoolDownTime(int iTeamIndex, float InGlobalCoolDownTime = GlobalUltimateCoolDownTime)
	{
		// Stores an absolute end time. At Time.time 10 with the default 2 seconds the end is 12,
		// and because IsEndGlobalUltimateCoolDown uses a strict greater-than, time 12 itself still
		// counts as cooling down.
		s_fGlobalUltimateCoolDownEndTime[ iTeamIndex ] = Time.time + InGlobalCoolDownTime;
	}

	public static bool IsEndGlobalUltimateCoolDown(int iTeamIndex)
	{
		return Time.time > s_fGlobalUltimateCoolDownEndTime[ iTeamIndex ];
	}

	protected static void SetGlobalCoolDownTime(int iTeamIndex, float InGlobalCoolDownTime = GlobalCoolDownTime)
	{
		s_fGlobalCoolDownEndTime[ iTeamIndex ] = Time.time + InGlobalCoolDownTime;
	}

	public static bool IsEndGlobalCoolDown(int iTeamIndex)
	{
		// Strictly later than the stored end time; an unset slot holds 0, so it reads as ended
		// once the game time passes 0.
		return Time.time > s_fGlobalCoolDownEndTime[ iTeamIndex ];
	}

	public static float GetGlobalCoolDownTime(int iTeamIndex)
	{
		// Returns the absolute end time, not the remaining seconds.
		return s_fGlobalCoolDownEndTime[ iTeamIndex ];
	}

	public virtual Unit GetRealOwner()
	{
		return this.Owner;
	}

	/// <summary>
	/// Sets the level and marks all four per-step add-damage cache entries stale with -1, so they
	/// are re-evaluated at the new level. The other cached values in this class are computed on
	/// first use and are not touched here.
	/// </summary>
	public virtual void SetParameters( float fSkillLevel )
	{
		level = fSkillLevel;

		for( int i=0; i<cachedArrayPropertyAddDamageRate.Length; ++i )
		{
			cachedArrayPropertyAddDamageRate[ i ] = -1;
		}
	}

	/// <summary>
	/// Must run before Start, since Start's coroutines rely on the tick times, Owner and GC set
	/// here. SetParameters is called last so overrides can read the fields already filled in.
	/// </summary>
	public virtual void Init( ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel )
	{
		Index = rs.Index;
		Owner = InOwner;
		GC = InGC;
		AniName = strAnim;
		Res_Skill = rs;
		Type = InType;

		// Auto-type resources make the skill auto-usable from the start; SetAutoSkill can change
		// this later.
		if( Res_Skill.Type == ResSkill.eActionType.Auto )
		{
			bIsAutoSkill = true;
		}

		// Any other animation name leaves CharacterAction at its prior value, Idle by default.
		switch( strAnim )
		{
		case "SkillA":
			CharacterAction = ECharacterAction.Skill_01;
			break;
		case "SkillB":
			CharacterAction = ECharacterAction.Skill_02;
			break;
		case "SkillC":
			CharacterAction = ECharacterAction.Skill_03;
			break;
		case "Ultimate":
			CharacterAction = ECharacterAction.Ultimate;
			break;
		case "Leader":
			CharacterAction = ECharacterAction.Leader;
			break;
		}

		TickTime = 0.3f;
		TickTime_AutoAI = 0.3f;
		bSetGlobalCoolTime = true;
		// A far-past start time means IsUsableCoolTime passes immediately: -99999 plus any
		// realistic CoolTime is below the current time.
		StartTime = -99999f;

		// Precaches one projectile of the skill's bullet resource when one is set, that is when
		// BulletResID is above 0.
		if( Res_Skill.BulletResID > 0 )
		{
			ProjectilePool.instance.ForcePrecacheProj( Res_Skill.BulletResID, 1 );
		}

		SetParameters( fSkillLevel );
	}

	/// <summary>
	/// Lets callers pass a pooling-state enum value as the precache count.
	/// </summary>
	protected void PrecacheEffect( int index, Effect.ePoolingState count ) { PrecacheEffect( index, (int)count ); }

	protected void PrecacheEffect( int index, int count = 1 )
	{
		// Indexes of 0 or below mean no effect, so nothing is precached.
		if( index > 0 )
		{
			EffectPool.instance.ForcePrecache( index, count );
		}
	}

	/// <summary>
	/// Hook for derived skills, run before the coroutines start; setting TickTime or
	/// TickTime_AutoAI to 0 here keeps the matching coroutine from starting.
	/// </summary>
	protected virtual void StartSkill() {}

	/// <summary>
	/// Unity calls this once, after the first enable; later re-enables go through OnEnable.
	/// </summary>
	void Start()
	{
		bIsDeactive = false;
		
		bIsStarted = true;
		
		StartSkill();

		if( TickTime_AutoAI > 0 )
		{
			StartCoroutine( AutoAITickCoroutine() );
		}
		
		if( TickTime > 0 )
		{
			StartCoroutine( TickCoroutine() );
		}
	}

	/// <summary>
	/// Unity stops a component's coroutines when its GameObject is deactivated, as DisableSkill
	/// does, so this restarts them on re-enable. Clearing bIsDisable lets DisableSkill run again
	/// later.
	/// </summary>
	protected virtual void OnEnable()
	{
		// OnEnable 최초에는 Start()가 비활성화 상태로 호출되지 않는다. (disable start order)
		// 그래서 bIsStarted로 호출 여부 체크
		if( bIsStarted )
		{
			bIsDeactive = false;

			StartSkill();
			
			if( TickTime_AutoAI > 0 )
			{
				StartCoroutine( AutoAITickCoroutine() );
			}
			
			if( TickTime > 0 )
			{
				StartCoroutine( TickCoroutine() );
			}
		}

		bIsDisable = false;
	}

	/// <summary>
	/// True when neither coroutine would run, so nothing would call DisableSkill automatically.
	/// </summary>
	public bool isImmediateDisable { get { return TickTime == 0 && TickTime_AutoAI == 0; } }
	
	protected virtual void OnDestroy() {}


	//---------------------------------------
	// 방어 블럭 스킬 때문에, 중복시킵니다.

	// Target에 적용된 수를 return. 즉, 없다면 0이 return됩니다.
	public int GetOverlapCount(Unit ut)
	{
		// Returns the overlap count of the first record for the unit.
		for( int i=0; i<Targets.Count; ++i )
		{
			// 적 유닛이 같은 경우
			if( Targets[ i ].Target == ut )
			{
				return Targets[ i ].iOverlapCount;
			}
		}

		// 스킬 중 없는 경우
		return 0;
	}

	// 종족체크
	protected bool IsNoneOrSameRace( Unit InTargetUnit, ResCreature.eRace InRace )
	{
		// Reads the target's race, so the target must not be null.
		ResCreature.eRace TargetRace = InTargetUnit.res_Creature.Race;

		// 없거나 또는 같으면 효과
		if( InRace == ResCreature.eRace.None ) { return true; }
		if( InRace == TargetRace ) { return true; }
		return false;
	}

	// 속성체크
	protected bool IsNoneOrSameProperty( Unit ut )
	{
		// Applies when the skill has no crowd-control property, when the unit has no crowd-control
		// state, or when the two match.
		Unit.ECrowdControl InSkillProperty = GetSkillProperty();

		// 없거나 또는 같으면 효과
		if( InSkillProperty == Unit.ECrowdControl.None ) { return true; }
		if( ut.CC_State == Unit.ECrowdControl.None ) { return true; }
		if( InSkillProperty == ut.CC_State ) { return true; }

		return false;
	}

	//---------------------------------------
	public void SetAutoSkill( bool b ) { bIsAutoSkill = b; }
	/// <summary>
	/// IsAuto is true when either this flag or bIsAutoSkill is set.
	/// </summary>
	public void SetAutoAI( bool b ) { bIsAutoAI = b; }

	/// <summary>
	/// While paused, Update shifts all timers forward and TickCoroutine waits, so durations and
	/// cooldowns freeze.
	/// </summary>
	public void Pause() { bIsPause = true; }
	public void Resume() { bIsPause = false; }

	public virtual float GetMomentum( float fVictimWeight )
	{
		// Victims of weight 1000 or more get no momentum. Otherwise the owner-to-victim weight
		// ratio is clamped to [0, 2]: owner 50 against victim 100 gives 0.5 times the resource
		// momentum, and owner 300 against victim 100 gives 3, clamped to 2.
		if( fVictimWeight >= 1000f )
		{
			return 0;
		}

		float fWeight = Mathf.Clamp( Owner.weight / fVictimWeight, 0f, 2f );
		return Res_Skill.momentum * fWeight;
	}

	public virtual bool IsShowBuffIcon( Unit ut )
	{
		return Res_Skill.ShowBuffIcon == 1;
	}

	//---------------------------------------
	protected virtual void SkillAction( string AniName )
	{
		// Action calls this only when AniName is non-empty; otherwise it calls Active directly.
		Owner.SkillAction( AniName, this );
	}

	// DetailCC 전용
	public virtual Unit.ECrowdControl GetSkillProperty() { return this.Res_Skill.Property; }

	// DetailCC 전용 : 자신을 공격하는 어택인지 판별
	public virtual bool IsSkillAttack() { return true; }

	// 부가타격 데미지(%)
	private float cachedPropertyRate = -1f;
	public virtual float GetSkillPropertyRate()
	{
		// The -1 sentinel means not computed yet. The resource formula is evaluated once at the
		// current level and scaled by 0.01, so 30 becomes 0.3.
		if( cachedPropertyRate < 0 ) { cachedPropertyRate = (float) Utility.MathEvaluator.Evaluate( Res_Skill.PropertyRate, level ) * 0.01f; }
		return cachedPropertyRate;
	}

	/// <summary>
	/// Returns the base rate unchanged when the skill has no crowd-control property, with iStep 0.
	/// Otherwise it raises the rate by the victim's current step bonus: base 1.0 with a step bonus
	/// of 0.2 gives 1.2.
	/// </summary>
	public virtual float GetSkillDamageRate_AddedProperty( Unit Victim, float fODamageRate, out int iStep )
	{
		iStep = 0;
		Unit.ECrowdControl CrowdControl = GetSkillProperty();

		if( CrowdControl == Unit.ECrowdControl.None ) { return fODamageRate; }

		iStep = Victim.GetCrowdControlStep( CrowdControl );
		return fODamageRate + fODamageRate * GetSkillPropertyAddDamageRate( iStep );
	}

	private float[] cachedArrayPropertyAddDamageRate = new float[ 4 ]{ -1, -1, -1, -1 };
	public float GetSkillPropertyAddDamageRate( int iStep )
	{
		// Steps are 1-based and map to four cache slots: step 2 reads slot 1. A step of 0 or below
		// adds nothing.
		--iStep;
		if( iStep < 0 ) { return 0; }
		if( cachedArrayPropertyAddDamageRate[ iStep ] < 0 ) { cachedArrayPropertyAddDamageRate[ iStep ] = (float) Utility.MathEvaluator.Evaluate( Res_Skill.GetPropertyAddDamageRate( iStep ), level ) * 0.01f; }
		return cachedArrayPropertyAddDamageRate[ iStep ];
	}

	private float[] cachedPropertyTime = new float[ 2 ]{ -1, -1 };
	public virtual float GetSkillPropertyTime( int iStep )
	{
		--iStep;
		// Clamping maps step 1 or lower to slot 0 and step 2 or higher to slot 1. Unlike the
		// rates, the time result is not scaled by 0.01.
		iStep = Mathf.Clamp( iStep, 0, 1 );
		if( cachedPropertyTime[ iStep ] < 0 ) { cachedPropertyTime[ iStep ] = (float) Utility.MathEvaluator.Evaluate( Res_Skill.PropertyTime[ iStep ], level ); }
		return cachedPropertyTime[ iStep ];
	}

	public virtual float GetAddSummonTime_Rating() { return 0.0f; }
	protected virtual float GetSummonTime(float forSeconds)
	{
		float AddTimeRate = this.Owner.GetAddSummonTimeRate();
		// Extends a duration by the owner's rate: 10 seconds with rate 0.2 gives 12. Rate -1.5
		// gives -5, which Max raises to 0.
		float ReturnTime = forSeconds + ( forSeconds * AddTimeRate );
		return Mathf.Max( 0f, ReturnTime );
	}

	float cachedPropertyAtterEffectTime = -1f;
	public virtual float GetSkillPropertyAtterEffectTime()
	{
		// Evaluated once at the current level and cached through the same -1 sentinel.
		if( cachedPropertyAtterEffectTime < 0 ) { cachedPropertyAtterEffectTime = (float) Utility.MathEvaluator.Evaluate( Res_Skill.PropertyAfterTime, level ); }
		return cachedPropertyAtterEffectTime;
	}
	public virtual float GetSkillPropertyDecTimeRate(Unit.ECrowdControl InCrowdControl) { return 0f; }
	public virtual Unit GetLookatTarget() { return null; }

	/// <summary>
	/// Fires the skill. It ends the owner's current skill, plays sounds, marks the skill actioned,
	/// applies the type-specific points and cooldowns, notifies the game controller, and starts the
	/// skill's own cooldown. It then runs the animation or Active, and finally informs the owner.
	/// </summary>
	public virtual void Action()
	{
		this.Owner.SkillEnd();

		if( !string.IsNullOrEmpty( Res_Skill.Sound_Action ) )
		{
			SoundManager.instance.Active( Owner.gameObject, Res_Skill.Sound_Action, eSoundType.Sounds );
		}
		if( !string.IsNullOrEmpty( Res_Skill.Sound_ActionVoice ) )
		{
			SoundManager.instance.Active( Owner.gameObject, Res_Skill.Sound_ActionVoice, eSoundType.SoundsVoice );
		}

		// Must be set before Active is reached below, since Active returns false while this is
		// false.
		bActioned = true;

		switch( Type )
		{
		case ESkillType.Ultimate:
			{
				// An ultimate gives its team one leader point, empties the owner's mana and sets
				// the team ultimate cooldown; it does not set the normal global cooldown.
				Skill.AddLeaderSkillPoint( Owner.GetTeamIndex() );
				Owner.SetMana( 0 );

				UltimateSkillMessage.instance.Play( Owner );

				Effect effect_Sultimate = EffectPool.instance.GetEffect( 8, Owner.thisGameObject, true );
				if( effect_Sultimate != null )
					effect_Sultimate.PlayEffect( this.Owner.tr.position );

				Skill.SetGlobalUltimateCoolDownTime( Owner.GetTeamIndex() );
			}
			break;
		case ESkillType.Leader:
			{
				Skill.ResetLeaderSkillPoint( Owner.GetTeamIndex() );
				if( bSetGlobalCoolTime ) { Skill.SetGlobalCoolDownTime( Owner.GetTeamIndex() ); }
			}
			break;
		default:
			{
				if( bSetGlobalCoolTime ) { Skill.SetGlobalCoolDownTime( Owner.GetTeamIndex() ); }
				break;
			}
		}

		// Notifies through the static controller reference, not the GC field set in Init.
		if( GameController.gc != null )
		{
			GameController.gc.ActionSkillCallback( Owner, Type, this );
		}

		// Start of this skill's own cooldown, read by IsUsableCoolTime, GetSkillRemainTime and
		// IncreaseCoolTime.
		StartTime = Time.time;
		PlayShakeCamera( ResSkill.eShakeType.Action );

		if( !string.IsNullOrEmpty( AniName ) )
		{
			SkillAction( AniName );
		}
		else
		{
			Active();
		}

		Owner.PostSkillAction( this );
	}

	// 추가 스플래쉬 데미지 (%) AddSplashDamage_Rate
	public virtual float GetAddSplashDamage_Rate() { return 0.0f; }



	/// <summary>
	/// Stat hooks: each returns a neutral zero, and a derived skill overrides the ones it
	/// contributes to for the given unit.
	/// </summary>
	public virtual float GetAddResistFreezing_Value(Unit ut)		{ return 0.0f; }
	public virtual float GetAddResistParalysis_Value(Unit ut)		{ return 0.0f; }
	public virtual float GetAddResistPetrifaction_Value(Unit ut)	{ return 0.0f; }
	public virtual float GetAddResistStun_Value(Unit ut)			{ return 0.0f; }
	public virtual float GetAddResistDistract_Value(Unit ut)		{ return 0.0f; }
	public virtual float GetAddResistAirborne_Value(Unit ut)		{ return 0.0f; }
	public virtual float GetAddResistOppression_Value(Unit ut)		{ return 0.0f; }
	public virtual float GetAddRunSpeed_Rating(Unit ut)				{ return 0; }

	public virtual float GetAddMaxHP_Rating(Unit ut)				{ return 0; }
	public virtual double GetAddMaxHP_Value(Unit ut)				{ return 0; }
	public virtual float GetAddAttackSpeed_Rating(Unit ut)			{ return 0; }
	public virtual float GetAddCriticalStrike_Value(Unit ut)						{ return 0; }
	public virtual float GetAddCriticalStrike_Rating(Unit ut)		{ return 0; }
	public virtual float GetAddResistCriticalStrike_Value(Unit ut)	{ return 0; }
	public virtual float GetAddCriticalStrikeRate_Rating(Unit ut)	{ return 0; }
	public virtual float GetAddCriticalStrikeRate_Value(Unit ut)	{ return 0; }
	public virtual float GetAddResistCriticalStrikeRate_Rating(Unit ut) { return 0; }
	public virtual float GetAddResistCriticalStrikeRate_Value(Unit ut) { return 0; }
	public virtual float GetAddDefense_Rating(Unit ut)				{ return 0; }
	public virtual float GetAddDefense_Value(Unit ut)				{ return 0; }
	public virtual float GetAddAttackPower_Rating(Unit ut)			{ return 0; }
	public virtual float GetAddAttackPower_Value(Unit ut)			{ return 0; }
	public virtual float GetAddEvasion_Value(Unit ut)				{ return 0; }
	public virtual float GetAddEvasion_Rating(Unit ut)				{ return 0; }
	public virtual float GetAddAttackRange_Value(Unit ut)			{ return 0; }
	public virtual float GetAddHitRating_Debuff_Rating(Unit ut)	{  return 0;}
	public virtual float GetAddHitRating_Debuff_Value(Unit ut)	{  return 0;}
	public virtual float GetAddResistDebuff_Rating(Unit ut)		{  return 0;}
	public virtual float GetAddResistDebuff_Value(Unit ut)		{  return 0;}
	public virtual float GetAddHpRegen_Rate(Unit ut)			{ return 0; }
	public virtual float GetAddHpRegen_Value(Unit ut)			{ return 0; }
	public virtual float GetAddHitRate_Value(Unit ut)			{ return 0; }
	public virtual float GetAddHitRate_Rating(Unit ut)			{ return 0; }
	public virtual float GetAddPiercing_Rating(Unit ut)			{ return 0; }
	public virtual float GetAddPiercing_Value(Unit ut)			{ return 0; }
	public virtual float GetAddResistPiercing_Rating(Unit ut)	{ return 0; }
	public virtual float GetAddResistPiercing_Value(Unit ut)	{ return 0; }
	public virtual float GetAddFightBack_Value(Unit ut)			{ return 0; }
	public virtual float GetAddFightBack_Rating(Unit ut)		{ return 0; }
	public virtual float GetFightBack_AmplificationRating(Unit ut) { return 0; }
	public virtual float GetAddBloodSuck_Value(Unit ut)			{ return 0; }
	public virtual float GetAddBloodSuck_Rating(Unit ut)		{ return 0; }
	public virtual float GetAddManaRegen_Rating(Unit ut)		{ return 0; }
	public virtual float GetAddManaDec_Rating(Unit ut)			{ return 0; }
	public virtual float GetSkillAddManaDec_Rating(Unit ut)		{ return 0; }



	//---------------------------------------
	// Callback
	//---------------------------------------
	public virtual void PostSkillAction( Skill sk ) {}
	public virtual void PostAddBuffer(Unit ut, Skill sk) {}
	public virtual void PostRemoveBuffer(Unit ut, Skill sk) {}

	/// <summary>
	/// Default accepts the unit's AI state change.
	/// </summary>
	public virtual bool PostChangeAIState( Unit ut, AIController.State changedState ) { return true; }

	public virtual float GetAddEnemyDefense( Skill sk, Unit utEnemy ) { return 0.0f; }

	public virtual bool ProxyAttackAction( Unit Actor ) { return false; }
	/// <summary>
	/// Default pass-through: returns true and leaves every ref argument unchanged.
	/// </summary>
	public virtual bool PreAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep )
	{ return true; }
	public virtual bool PostAttack( Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage )
	{ return true; }
	/// <summary>
	/// Default reports no custom damage: iStep is 0 and the result is false.
	/// </summary>
	public virtual bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, out int iStep, ref float fOrigDamage )
	{ 
		iStep = 0;
		return false;
	}

	public virtual bool PreTakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep )
	{ return true; }
	public virtual bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, bool IsCritical, Skill sk, bool bEvasion, bool bPiercing, ref float fOriDamage, bool isDirectly )
	{ return true; }

	public virtual bool PostTakeDamage( Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage )
	{ return true; }

	public virtual bool NotifyResistDebuff( Unit Attacker, Unit Victim, Skill sk )
	{ return true; }

	// pre/post heal
	public virtual bool PreHeal( Unit Healer, Unit Target, ref double fAmount, bool bIsCritical, Skill sk, Unit BloodSuckTarget )
	{ return true; }
	public virtual bool PostHeal( Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk, Unit BloodSuckTarget )
	{ return true; }

	//---------------------------------------
	public virtual void PlayShakeCamera( ResSkill.eShakeType InType )
	{
		// Shakes only when the resource's shake type matches the phase: Action passes Action and
		// Active passes Active.
		if( Res_Skill.ShakeType == InType )
		{
			CameraShaker.instance.Play( Res_Skill.ShakeTime, Res_Skill.ShakeIntensity, Res_Skill.ShakeCycle );
		}
	}

	/// <summary>
	/// True from Action until SkillEnd; it gates Active.
	/// </summary>
	protected bool bActioned = false;
	public virtual bool Active()
	{
		if( !bActioned ) { return false; }

		if( !string.IsNullOrEmpty( Res_Skill.Sound_Active ) )
		{
			SoundManager.instance.Active( Owner.gameObject, Res_Skill.Sound_Active, eSoundType.Sounds );
		}

		PlayShakeCamera( ResSkill.eShakeType.Active );

		return true;
	}

	public virtual void SkillEnd() { bActioned = false; }

	public bool IsAuto() { return bIsAutoAI || bIsAutoSkill; }
	/// <summary>
	/// Fractions are taken of CoolTime when bIsPercent is set. With CoolTime 10, StartTime 95 and
	/// now 100, 5 seconds remain; fValue 0.3 adds 3, so StartTime becomes 98 and 7 seconds remain.
	/// </summary>
	public void IncreaseCoolTime(float fValue, bool bIsPercent = true)
	{
		float val = fValue;
		if( bIsPercent )
		{
			val = Res_Skill.CoolTime * fValue;
		}
		float RemainTime = Res_Skill.CoolTime - ( Time.time - StartTime );
		// An already expired cooldown is first snapped to exactly expired. With StartTime 80 at
		// time 100, StartTime becomes 90, so adding 3 leaves 3 seconds rather than none.
		if( RemainTime < 0f )
		{
			StartTime = Time.time - Res_Skill.CoolTime;
		}
		StartTime += val;
		// Caps StartTime at now, so the remaining time never exceeds the full CoolTime.
		StartTime = Mathf.Min( StartTime, Time.time );
	}

	/// <summary>
	/// Remaining cooldown in seconds, never below 0.
	/// </summary>
	public float GetSkillRemainTime() { float Result = Res_Skill.CoolTime - ( Time.time - StartTime ); if( Result < 0.0f ) return 0.0f; return Result; }
	/// <summary>
	/// Skills with a CoolTime of 0 or less are always off cooldown.
	/// </summary>
	public bool IsUsableCoolTime() { if( Res_Skill.CoolTime <= 0 ) return true; return StartTime + Res_Skill.CoolTime <= Time.time; }
	/// <summary>
	/// Moves StartTime back by a fraction of the remaining time: 6 seconds remaining with fRate 0.5
	/// leaves 3, and fRate 1 finishes the cooldown.
	/// </summary>
	public virtual void ResetCoolTime( float fRate ) { StartTime = StartTime - (GetSkillRemainTime() * fRate); }

	// Skill을 쓸 수 있는지 체크
	public virtual bool IsUsable()
	{
		// Checks run in order: battle state, owner alive and not dashing, one second past battle
		// start, type-specific rules, this skill's cooldown, and a target scan for non-Buff
		// skills.
		Reason_CannotUse = Reason.Normal;

		if( GC.battleState != GameController.BattleState.BattleBegin ) { return false; }
		if( Owner.isDied || Owner.isDashing ) { return false; }

		// No skill is usable during the first second after the battle begins.
		if( GC.BattleBeginStartTime + 1f > Time.time ) { return false; }

		// 궁극기
		if( Type == ESkillType.Ultimate )
		{
			// 사용할 수 없다.
			if( !Owner.IsCanUseUltimateSkill() ) { return false; }
			// 마나가 충전되지 않았다.
			if( Owner.GetMana() < Owner.GetMaxMana() ) { return false; }

			// Ultimates return from inside this branch, so they skip the per-skill cooldown and
			// the later scan.
			Reason_CannotUse = Reason.NoTarget;

			// Usable as soon as one unit in the current area passes the owner's IsCanTarget check.
			for( int i=0; i<GC.GetCurrentAreaUnitNum(); ++i )
			{
				Unit ut = GC.GetCurrentAreaUnit( i ); if( !Owner.IsCanTarget( ut, false, true, false, true ) ) { continue; }
				return true;
			}
			return false;
		}
		else if( Type == ESkillType.Leader )
		{
			// 히어로 스킬 포인트가 부족
			if( !Skill.IsMaxLeaderSkillPoint( Owner.GetTeamIndex() ) ) { return false; }
			// 숄을 맞아서 사용 불가
			if( !Owner.IsCanSkillControl() ) { return false; }
			// 사용후 쿨타임이거나 현재 스킬을 사용중인지 체크
			if( Owner.endTime_UnitCoolDown > Time.time || Owner.aiController.IsUsingSkillState() ) { return false; }
		}
		else
		{
			// 여기서, 전체 쿨타임은 사용이 불가능한 것이 아니다***
			// 기존 도중 스킬을 중첩없이 사용하면, 스킬의 쿨타임이 도중 중지되는 것으로 적용됩니다.
			// 그 경우 누적되는 버그를 방지하기 위해서 전체 쿨타임을 체크를 해주었습니다.
			// 그와 관계하여, 전체 쿨타임은 계속 갱신하여 주었습니다.

			// 침묵 중
			if( Owner.isSilence ) { return false; }

			// 숄을 맞아서 사용 불가
			if( !Owner.IsCanSkillControl() ) { return false; }

			// 사용후 쿨타임이거나 스킬을 사용중이거나, Global Cool 적용 스킬 혹은 궁극기 사용중인지 체크
			if( Owner.endTime_UnitCoolDown > Time.time || !IsEndGlobalCoolDown( Owner.GetTeamIndex() ) || Owner.aiController.IsUsingSkillState() ) { return false; }
		}

		// 스킬의 개별 쿨타임
		if( IsUsableCoolTime() == false ) { return false; }

		// Self 버프류는 그냥 쓰면되지만..
		if( Res_Skill.BuffType != ResSkill.eBuffType.Buff )
		{
			// Buff-type skills skip this scan; all others need at least one unit in the current
			// area that passes IsCanTarget.
			Reason_CannotUse = Reason.NoTarget;

			bool IsOneMore = false;

			// 아군, 적군도 타겟으로 하는 스킬류에
			// 사용해야 할 적이 하나라도 있는지를 체크한다.
			for( int i=0; i<GC.GetCurrentAreaUnitNum(); ++i )
			{
				Unit ut = GC.GetCurrentAreaUnit( i ); if( !Owner.IsCanTarget( ut, false, true, false, true ) ) { continue; }
				IsOneMore = true;
				break;
			}

			if( !IsOneMore ) return false;

		}
		return true;
	}

	public virtual bool IsUsableAI_CheckExistEnemy()
	{
		// True when any living unit of another team is in the current area.
		for( int i=0; i<GC.GetCurrentAreaUnitNum(); ++i )
		{
			Unit ut = GC.GetCurrentAreaUnit( i );
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && !ut.isDied )
			{
				return true;
			}
		}
		return false;
	}

	// 오토 스킬 사용할 수 있는지 체크
	public virtual bool IsUsableAI()
	{
		// Automatic use also needs the skill not paused, free by IsUsableState, and the owner not
		// movable when the resource forbids use while moving.
		if( bIsPause ) { return false; }
		if( !IsUsableState() ) { return false; }
		if( !Res_Skill.usableMoving && Owner.canMove ) { return false; }

		// 광역 궁극기는 쿨타임중엔 사용하지 않는다.
		if( !Owner.isFirend && Type == ESkillType.Ultimate )
		{
			// Only for owners whose isFirend is false: their ultimates wait until their team's
			// ultimate cooldown ends.
			if( Skill.IsEndGlobalUltimateCoolDown( Owner.GetTeamIndex() ) == false ) { return false; }
		}

		// With ExistNotActive, the skill is not used while the owner already carries any buffer
		// from the same group.
		if( Res_Skill.AIType == ResSkill.eAIType.ExistNotActive )
		{
			for( int i=0; i<Owner.Buffer.Count; ++i )
			{
				// 자신에게 같은 계열 스킬이 걸려 있다. => 무시한다.
				if( Owner.Buffer[ i ].Res_Skill.GroupIndex == Res_Skill.GroupIndex )
				{
					return false;
				}
			}
		}

		return true;
	}

	// Return : Break? (반복문을 중지할지)
	protected virtual int SmartIterator( Unit ut )
	{
		// 1 when the unit is already a target, otherwise 0.
		TargetElement te = FindTarget( ut );
		if( te != null )
		{
			return 1;
		}
		return 0;
	}

	public virtual bool IsUsableState()
	{
		// Buff and debuff skills are unusable while they still have any target.
		if( Res_Skill.BuffType == ResSkill.eBuffType.Buff || Res_Skill.BuffType == ResSkill.eBuffType.Debuff )
		{
			// 이미 적용 중인 대상이 있다
			if( Targets.Count > 0 ) { return false; }
		}
		return true;
	}

	public virtual bool IsShowDamageHud(){ return true; }

	/// <summary>
	/// Plays the enter sound on the unit and registers this skill in its buffer list. AddTarget
	/// calls this after adding the record, and LeaveUnit undoes the registration.
	/// </summary>
	public virtual bool EnterUnit( Unit ut )
	{
		if( !string.IsNullOrEmpty( Res_Skill.Sound_EnterBuffer ) )
		{
			SoundManager.instance.Active( ut.gameObject, Res_Skill.Sound_EnterBuffer, eSoundType.Sounds );
		}

		ut.AddBuffer( this );
		return true;
	}

	public virtual void LeaveUnit( Unit ut ) { ut.RemoveBuffer( this ); }

	//---------------------------------------
	// Target Operation
	protected bool IsContinue() { return !Owner.isDied || Targets.Count > 0 || Owner.area == GC.currentArea; }
	
	/// <summary>
	/// Decrementing i after a removal revisits the slot the next element shifted into; the excluded
	/// unit keeps its record.
	/// </summary>
	protected void RemoveAllTargets( Unit utExclude )
	{
		if( Targets.Count == 0 ) { return; }
		for( int i=0; i<Targets.Count; ++i )
		{
			if( utExclude != null && Targets[ i ].Target == utExclude ) { continue; }
			if( RemoveTargetIndex( i ) ) { --i; }
		}
	}

	protected void RemoveAllTargets()
	{
		if( Targets.Count == 0 ) { return; }
		for( int i=0; i<Targets.Count; ++i )
		{
			if( RemoveTargetIndex( i ) ) { --i; }
		}
	}

	//---------------------------------------
	public bool RemoveTargetIndex( int i )
	{
		// Out-of-range indexes return false.
		if( Targets.Count <= i ) { return false; }

		// The unit is read first because returning the pool slot clears this shared element's
		// Target.
		Unit ut = Targets[ i ].Target;

		if( Targets[ i ].SkillEffect != null )
		{
			Targets[ i ].SkillEffect.TurnOffEffect();
		}

		Skill.TargetElementPool.Put( this, ut );
		Targets.RemoveAt( i );

		LeaveUnit( ut );
		return true;
	}

	/// <summary>
	/// Removes only the first record for the unit, with the same steps as RemoveTargetIndex;
	/// returns false when the unit has none.
	/// </summary>
	public virtual bool RemoveTarget( Unit ut )
	{
		for( int i=0; i<Targets.Count; ++i )
		{
			if( Targets[ i ].Target == ut )
			{
				if( Targets[ i ].SkillEffect != null )
				{
					Targets[ i ].SkillEffect.TurnOffEffect();
				}

				Skill.TargetElementPool.Put( this, ut );
				Targets.RemoveAt( i );

				LeaveUnit( ut );

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// HitRating and unlisted stat types return null with pep left at AttachBone; otherwise
	/// CreateEffect sets pep.
	/// </summary>
	public static Effect GetBuffEffect(ResSkill.eStatType statType, Unit effectTarget, out Skill.EPlayEffectPosition pep)
	{
		Effect newEffect = null;

		pep = EPlayEffectPosition.AttachBone;

		switch( statType )
		{
		case ResSkill.eStatType.Def:			newEffect = EffectPool.instance.CreateEffect( EffectNumber.eFX.DebuffDef, effectTarget, out pep ); break;
		case ResSkill.eStatType.Atk:			newEffect = EffectPool.instance.CreateEffect( EffectNumber.eFX.DebuffAttack, effectTarget, out pep ); break;
		case ResSkill.eStatType.HitRating:																					   break;
		case ResSkill.eStatType.MaxHP:			newEffect = EffectPool.instance.CreateEffect( EffectNumber.eFX.DebuffHP, effectTarget, out pep ); break;
		case ResSkill.eStatType.AtkSpd:			newEffect = EffectPool.instance.CreateEffect( EffectNumber.eFX.DebuffAttackSpeed, effectTarget, out pep ); break;
		}

		return newEffect;
	}


	// 디버프 적용 확률
	public static bool IsHitDebuff( Unit Attacker, Skill sk, Unit Victim, bool bCheckSkillUsable = true )
	{
		// Same-team targets always receive the effect.
		if( Attacker.GetTeamIndex() == Victim.GetTeamIndex() ) { return true; }

		float BaseRating;
		float AttackerRating;
		float VictimRating;

		if( bCheckSkillUsable )
		{
			// A flag of 0 skips the roll, 2 selects the formula below, and any other value falls
			// through to the immunity check and the general formula; with bCheckSkillUsable false,
			// the flag and immunity checks are skipped.
			if( sk.Res_Skill.usableDebuffHitRating == 0 ) { return true; }	// 상태이상 적용 확률을 체크하지 않는 스킬.
			if( sk.Res_Skill.usableDebuffHitRating == 2 )					// PvP Type
			{
				// The level term is capped at 1 (skill level 10 against grade 5 gives 140, then
				// 1), the attacker's debuff hit bonuses are added and the victim's resistances
				// subtracted, and the result goes to IsInRandom with a maximum of 1.
				BaseRating = Mathf.Min( 1.0f, (sk.level/Victim.GetGrade()) * 70.0f ) + Attacker.GetHitRating_Debuff() + Utility.Game.GetIncDebuffHitRatingByRace( Attacker, Victim );
				VictimRating = Victim.GetResistRating_Debuff() + Utility.Game.GetIncResistDebuffHitRatingByRace( Attacker, Victim );
				BaseRating = BaseRating - VictimRating;

				if( Utility.Math.IsInRandom( BaseRating, 1f ) ) { return true; }
				else
				{
					Victim.NotifyResistDebuff( Attacker, sk );
					return false;
				}
			}
			if( Victim.isImmunityDebuff ) { return false; }									// 디버프 저항이 있으면 항상 리젝트.
		}

		float AttackerSkillLevel = sk.level;
		float VictimLevel = Victim.GetGrade();

		float BaseLevel = 0f;
		// Adds 10 times max(0, grade minus i) for i from 1 to 5, plus the victim level. Grade 3
		// gives 20 plus 10 = 30, and with victim level 20 the total is 50.
		for( int i=1; i<6; ++i ) { BaseLevel += ( 10f * Mathf.Max(0f, VictimLevel - i)); }
		BaseLevel = BaseLevel + Victim.GetLevel();

		// 0.70 for skill levels below 30 and 0.80 from 30 up.
		float BaseInertia = AttackerSkillLevel < 30f ? 0.70f : 0.80f;//기본

		// Continuing the example, skill level 5 gives 8 times 5 over 50 = 0.8, and times 0.70
		// gives 0.56 before bonuses.
		BaseRating = Mathf.Min( 1f, (8f*AttackerSkillLevel) / BaseLevel ) * BaseInertia;

		AttackerRating = Attacker.GetHitRating_Debuff() + Utility.Game.GetIncDebuffHitRatingByRace( Attacker, Victim );
		VictimRating = Victim.GetResistRating_Debuff() + Utility.Game.GetIncResistDebuffHitRatingByRace( Attacker, Victim );

		BaseRating = BaseRating + AttackerRating - VictimRating;

		if( Utility.Math.IsInRandom( BaseRating, 1f ) ) { return true; }
		
		// 저항!
		Victim.NotifyResistDebuff( Attacker, sk );
		// The victim was notified above, so its own skills can react to the resisted debuff.
		return false;
	}

	/// <summary>
	/// Applies the skill to a unit through a series of gates. Any rejection turns off the passed
	/// effect so it does not stay on screen. A successful call stores one pooled record and
	/// registers the skill with the unit through EnterUnit.
	/// </summary>
	protected virtual bool AddTarget( Unit ut, Effect mEffect = null, EPlayEffectPosition pep = EPlayEffectPosition.AttachBone, bool bReAddExistTarget = true, bool bNeedRefreshTime = false )
	{
		if( ut == null ) { return false; }

		// 절대왕좌는 버프 삭제, 중첩 불가
		if( ut.isNoOtherBuff && this.Owner != ut )
		{
			if( mEffect != null )
			{
				mEffect.TurnOffEffect();
			}

			return false; 
		}

		// 이미 다른 Buffer에 있어서 Update가 불가능
		ResSkill.eReiterationType Reiteration = (ResSkill.eReiterationType) Res_Skill.ReiterationFlag;
		// With Ignore, a unit already carrying any buffer of the same group rejects this one.
		if( Reiteration == ResSkill.eReiterationType.Ignore )
		{
			for( int i=0; i<ut.Buffer.Count; ++i )
			{
				if( ut.Buffer[ i ].Res_Skill.GroupIndex == Res_Skill.GroupIndex )
				{
					if( mEffect != null )
					{
						mEffect.TurnOffEffect();
					}

					return false;
				}
			}
		}

		//status blcok 해객 기술 받으면 기존에 선텍한 디버프 풀고 , 다빙자는 디버프 못 받습다.
		//immuate시에 status block;
		if ( ( ut.isIceMan ) || ( ut.isSeal && ( buffType == ResSkill.eBuffType.Buff) ) || ( ( ut.iBlockEternallyBuff > 0 ) && (isEternallyBuff ) ) )
		{
			if( mEffect != null )
			{
				mEffect.TurnOffEffect();
			}

			return false;

		}
		else
		{
			// A failed debuff roll shows a zero-damage HUD entry carrying the skill's property.
			if( !Skill.IsHitDebuff( this.Owner, this, ut ) )
			{
				if( mEffect != null )
				{
					mEffect.TurnOffEffect();
				}

				//유닛을 취소 하는 에스키용 buffer;
				ut.ShowDamageHUD( 0, false, false, false, true, 0, this.GetSkillProperty() );

				return false;
			}
		}

		// 기존의 상태이상을 제거한다.
		if( Reiteration == ResSkill.eReiterationType.Update )
		{
			// With Update, the first buffer of the same group on the unit drops its record for
			// that unit before this one is added.
			for( int i=0; i<ut.Buffer.Count; ++i )
			{
				if( ut.Buffer[ i ].Res_Skill.GroupIndex == Res_Skill.GroupIndex )
				{
					ut.Buffer[ i ].RemoveTarget( ut );
					break;
				}
			}
		}

		// 방파, 진각은 그대로 비춰준다.
		if( mEffect != null && pep != EPlayEffectPosition.AttachBone )
		{
			Vector3 pos = Vector3.zero;

			if( pep == EPlayEffectPosition.Feet )		{ pos = ut.GetFeetPosition(); }
			else if( pep == EPlayEffectPosition.Bip001 ){ pos = ut.GetBip001Position(); }
			else if( pep == EPlayEffectPosition.Center ){ pos = ut.GetCenterPosition(); }

			mEffect.PlayEffect( pos );
		}


		// 이미 Target에 들어있다.
		for( int i=0; i<Targets.Count; ++i )
		{
			TargetElement te = Targets[ i ];

			// With bReAddExistTarget false, the existing record is kept and optionally has
			// StartTime refreshed, and the passed effect is not stored. Otherwise the old record
			// is removed, with its effect and LeaveUnit, and a fresh one is added below.
			if( Targets[ i ].Target == ut )
			{
				// 더이상 적용을 허용치 않는다.
				if( !bReAddExistTarget ) 
				{
					// 이팩트 재시작 등을 하볼 여지를 열어보았다.
					if( bNeedRefreshTime )
					{
						Targets[ i ].StartTime = Time.time;
					}

					return true;
				}

				RemoveTarget( ut );
				break;
			}
		}

		// Target 추가
		TargetElement newTarget = Skill.TargetElementPool.Get( this, ut, mEffect, Time.time );
		newTarget.ePEP = pep;
		Targets.Add( newTarget );

		EnterUnit( ut );

		return true;
	}

	// 연결된 Unit stat을 swap, Unit이 죽어서 제공해야할 경우 사용한다. (Metamorphosis(변신))
	public bool ReplaceTarget( Unit FromUnit, Unit ToUnit )
	{
		// Moves a unit's record to another unit. It creates an effect of the same index on the new
		// unit, adds it, then copies timing and overlap so durations continue. The old unit is
		// removed even when AddTarget rejects the new one, and the result is that removal's.
		if( FromUnit == null || ToUnit == null ) return false;

		TargetElement te = FindTarget( FromUnit );
		if( te == null ) return false;

		EPlayEffectPosition newPep = te.ePEP;

		Effect newEffect = null;
		// Recreates the effect from its stored Index, cast back to the effect-number enum.
		if( te.SkillEffect != null ) newEffect = EffectPool.instance.CreateEffect( (EffectNumber.eFX) te.SkillEffect.Index, ToUnit, out newPep );

		if( AddTarget( ToUnit, newEffect, newPep, true ) )
		{
			// 시간 세팅
			TargetElement NewTE = FindTarget( ToUnit );
			if( NewTE != null )
			{
				NewTE.StartTime = te.StartTime;
				NewTE.TickTime = te.TickTime;
				NewTE.iOverlapCount = te.iOverlapCount;
			}
		}


		return RemoveTarget( FromUnit );
	}

	//---------------------------------------
	protected TargetElement FindTarget( Unit ut )
	{
		// First record for the unit, or null.
		for( int i=0; i<Targets.Count; ++i )
		{
			if( Targets[ i ].Target == ut )
			{
				return Targets[ i ];
			}
		}
		return null;
	}

	// 해당 유닛의 인덱스를 리턴
	protected int FindTargetIndex( Unit ut )
	{
		for( int i=0;i<Targets.Count; ++i )
		{
			if( Targets[ i ].Target == ut )
			{
				return i;
			}
		}
		// -1 when the unit has no record.
		return -1;
	}


	//---------------------------------------
	public virtual void StartBattleState( GameController.BattleState State ) {}
	public virtual void PostDied( Unit Attacker, Unit Victim ) {}

	//---------------------------------------
	protected virtual void Update()
	{
		// Shifting every start and tick time by the frame's delta keeps elapsed time constant: a
		// 2-second pause moves StartTime 2 seconds later, leaving the remaining cooldown
		// unchanged.
		if( bIsPause )
		{
			for( int i=0;i<Targets.Count; ++i )
			{
				Targets[ i ].StartTime += Time.deltaTime;
				Targets[ i ].TickTime += Time.deltaTime;
			}
			StartTime += Time.deltaTime;
		}
	}

	protected virtual void Tick() {}
	protected virtual void TickAutoAI()
	{
		// Fires automatically only when auto mode is on and both the general and AI usability
		// checks pass.
		if( IsAuto() && IsUsable() && IsUsableAI() )
		{
			Action();
		}
	}

	// Auto AI의 TickTime이 더 낮은 주기로 처리 => 자동사용 때문에 더 낮은 주기의 루틴을 구현
	protected virtual IEnumerator AutoAITickCoroutine()
	{
		// A random 0.1 to 0.3 second delay staggers skills started together. The loop continues
		// while the owner is alive, any target remains, or the owner's area is the current one;
		// after it ends the skill disables itself.
		yield return new WaitForSeconds( Random.Range( 0.1f, 0.3f ) );

		while( IsContinue() )
		{
			TickAutoAI();
			// TickTime_AutoAI is read on each pass, so a change takes effect at the next wait.
			yield return new WaitForSeconds( TickTime_AutoAI );
		}

		DisableSkill();
	}

	protected virtual IEnumerator TickCoroutine()
	{
		yield return new WaitForSeconds( Random.Range( 0.1f, 0.3f ) );

		while( IsContinue() )
		{
			// While paused, this polls every 0.1 seconds without ticking.
			while( bIsPause ){ yield return new WaitForSeconds( 0.1f ); }
			Tick();
			yield return new WaitForSeconds( TickTime );
		}

		DisableSkill();
	}
	
	public virtual void DisableSkill()
	{
		// The guard makes this run once per enable; deactivating the GameObject also stops both
		// coroutines, and OnEnable clears the guard.
		if( !bIsDisable )
		{
			bIsDisable = true;
			RemoveAllTargets();
			if( this.gameObject.activeSelf )
			{
				this.gameObject.SetActive( false );
			}
		}
	}

	protected double GetTargetStatValue( Unit InTarget, ResSkill.eStatType InType )
	{
		// Only Atk, Def and MaxHP are read; a null target or any other stat gives 0.
		if( InTarget == null ) { return 0; }

		switch( InType )
		{
		case ResSkill.eStatType.Atk: return InTarget.GetAttackPower();
		case ResSkill.eStatType.Def: return InTarget.GetDefense();
		case ResSkill.eStatType.MaxHP: return InTarget.GetMaxHP();
		}

		return 0;
	}

	public virtual float GetLeftActiveTime( Unit ut ) { return 0f; }

	// 스킬을 우선순위에따라서 따지는 부분 처리 함수
	public static int CompareFunc( Skill lhs, Skill rhs )
	{
		// Sorts by descending Priority: the higher priority gives -1 and comes first, and a null
		// on either side counts as equal.
		if( lhs != null && rhs != null )
		{
			if( lhs.Priority > rhs.Priority ) { return -1; }
			if( lhs.Priority < rhs.Priority ) { return 1; }
		}
		return 0;
	}

	// 버프 스킬 관련 면역 추가
	public virtual bool IsImmunitySkillDamage(Unit ut) { return false; }
	/// <summary>
	/// Immunity and status hooks: each default reports false, and a derived skill overrides the
	/// ones it applies to the given unit.
	/// </summary>
	public virtual bool IsImmunityDebuff(Unit ut) { return false; }

	public virtual bool IsInvincible(Unit ut) { return false; }

	public virtual bool IsSilence(Unit ut) { return false; }

	// 봉인 조건 추가
	public virtual bool IsSeal(Unit ut) { return false; }

	//나무
	public virtual bool IsDisableHPRegen(Unit ut) { return false; }
	public virtual bool IsDisableMPRegen(Unit ut) { return false; }

	//다빙 자
	public virtual bool IsIceMan(Unit ut) { return false; }
};
