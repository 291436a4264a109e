/*
 * Configures and plays the visual effects attached to one character's actions, plus its ground
 * shadow. Init fills a table from action type to an index in ActionDatas, precaches each ranged
 * projectile and creates the shadow. CachedEffect then gets one CharacterEffect per FxData, either
 * from EffectPool or by cloning prefabs. PlayCharacterEffect stops whatever is running and starts
 * one coroutine per FxData, which waits Delay, shows the effect, waits LifeTime and fades it out.
 * ReturnEffectToPool hands the effect array back to the pool, while ClearData destroys it;
 * animation events forward attacks and skills to the owning Unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class ActionController : MonoBehaviour
{
	[Serializable]
	public struct FxData
	{
		/// <summary>
		/// Delay and LifeTime are in seconds and are passed straight to WaitForSeconds in
		/// PlayEffectTime.
		/// </summary>
		public GameObject EffectPrefab;		
		public Transform Bone;
		public Vector3 Position;
		public Vector3 Rotation;
		public float Delay;
		public float LifeTime;
		/// <summary>
		/// Only used when Bone is null: the effect is then unparented and placed in world space
		/// from the owner's transform.
		/// </summary>
		public bool bNotParent;
		
	}
	
	[Serializable]
	public struct ActionData
	{
		/// <summary>
		/// Cast to int, this indexes ActionDataIndexs, which has 10 slots, so a value of 10 or more
		/// makes Init throw.
		/// </summary>
		public ECharacterAction ActionType;
		public int HitEffectIndex;
		/// <summary>
		/// CachedEffect builds one CharacterEffect at the same position for each entry; a null
		/// EffectPrefab leaves that slot null, and its coroutine then ends without showing
		/// anything.
		/// </summary>
		public FxData[] FxDatas;
	}
	
	
	[Serializable]
	public struct ProjectileInfo
	{
		public int Index;					
		/// <summary>
		/// A null Bone makes GetAttackBoneLocation fall back to the owner's centre position.
		/// </summary>
		public Transform Bone;
		
	}
	
	/// <summary>
	/// Does nothing before CreateShadow has run, and only calls SetActive when the state actually
	/// changes.
	/// </summary>
	public void SetActiveShadow( bool bActive )
	{
		if( _shadow.go != null && _shadow.go.activeSelf != bActive )
		{
			_shadow.go.SetActive(bActive);
		}
	}
	
	// 그림자
	
	CachedObject _shadow;
	
	/// <summary>
	/// Reuses an existing shadow object and only re-applies its rotation, position and scale.
	/// </summary>
	void CreateShadow()
	{
		if( _shadow.go == null )
		{
			_shadow = new CachedObject( Instantiate( EffectPool.GetShadowObject(), Vector3.zero, Quaternion.identity) as GameObject );			
		}
	
	    _shadow.tr.localEulerAngles = Owner.GC.characterShadowDirection;		
	    _shadow.tr.localPosition = Owner.tr.localPosition;
		// The scale is radius × 10 / 3, capped at 1.5: a radius of 0.3 gives 1.0, and a radius of
		// 0.6 gives 2.0, which is capped to 1.5.
		float fResizeWeight = Mathf.Min( 1.5f, Owner.GetRadius() * 10f * 0.33333334f );
		Vector3 vScale =  Owner.tr.localScale;
		// Y is forced to 1 so that only the footprint follows the owner's size.
		vScale.y = 1f;
		vScale.x *= fResizeWeight;
		vScale.z *= fResizeWeight;
		_shadow.tr.localScale = vScale;
    	_shadow.go.SetActive(true);			
	}
	
	/// <summary>
	/// Only the position follows the owner each frame; rotation and scale stay as CreateShadow set
	/// them.
	/// </summary>
	void UpdateShadow()
	{
		if( _shadow.go != null && _shadow.go.activeSelf )
			_shadow.tr.localPosition = Owner.tr.localPosition;
	}
	
	void Update()
	{
		UpdateShadow();
	}

	private static Vector3 vLightDir = Vector3.zero;

    static public Vector3 lightDir
    {
        set
        {
            // Only the y component is copied into a static value shared by every instance.
            vLightDir.y = value.y;
        }
    }

	/// <summary>
	/// Must run before any method that reads Owner or ActionDataIndexs.
	/// </summary>
	public void Init(Unit ut)
	{
		Owner = ut;
		
		// -1 marks actions with no ActionData, which GetHitEffect and PlayCharacterEffect treat as
		// "no effect".
		for( int i = 0; i < ActionDataIndexs.Length; ++i)
			ActionDataIndexs[i] = -1;
		
		// If two entries share an ActionType, the later one wins.
		for( int i = 0; i < ActionDatas.Length; ++i)
			ActionDataIndexs[ (int)ActionDatas[i].ActionType ] = i;
		
		if(  RangeAttackData != null )
		{
			for( int i = 0; i < RangeAttackData.Length; ++i )
				Singleton<ProjectilePool>.instance.ForcePrecacheProj( RangeAttackData[i].Index, 1);						
		}
		
		CreateShadow();
	}
	
	public void CachedEffect()
	{		
		// The pool is asked first, keyed by Index and Owner; new clones are built only if it
		// returns null.
		Effects = Singleton<EffectPool>.instance.GetCharacterEffect(Index, Owner);
		
		if( Effects == null )
		{
			// The jagged array mirrors ActionDatas: entries with 2 and 3 FxDatas give rows of
			// length 2 and 3.
			Effects = new CharacterEffect[ActionDatas.Length][];
			
			for( int i = 0; i < ActionDatas.Length; ++i)
			{
				Effects[i] = new CharacterEffect[ActionDatas[i].FxDatas.Length];

				for( int n = 0; n < ActionDatas[i].FxDatas.Length; ++ n)
				{	
					if( ActionDatas[i].FxDatas[n].EffectPrefab != null)
					{
						GameObject GCloneObject = Instantiate( ActionDatas[i].FxDatas[n].EffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
						// Adding the component runs its Awake, which caches the particle settings
						// and hides the clone.
						CharacterEffect CE = GCloneObject.AddComponent<CharacterEffect>();
						
						CE.SetOwner(Owner);
						
						Effects[i][n] = CE;
					}
				}
			}
		}
	}
	
	public void ReturnEffectToPool()
	{
		// Pending PlayEffectTime coroutines are stopped first, so none of them can show an effect
		// from the array after it has been handed to the pool.
		StopAllCoroutines();
		
		if( Effects == null ) return;
		for( int i = 0; i < Effects.Length; ++i)
		{
			for( int n = 0; n< Effects[i].Length; ++ n)
			{
				if( Effects[i][n] != null ) 
					Effects[i][n].TurnOffEffect(0);
			}
		}
		
		if( Effects != null )
			Singleton<EffectPool>.instance.AddCharacterEffect( Index, Effects);
		// Clearing the reference makes the next CachedEffect call go back to the pool.
		Effects = null;			
	}
	
	void ClearReferenceCharacterEffect()
	{
		if( Effects == null ) return;
		for( int i = 0; i < Effects.Length; ++i)
		{
			for( int n = 0; n< Effects[i].Length; ++ n)
			{
				if( Effects[i][n] != null )
					DestroyImmediate( Effects[i][n].gameObject );
			}
		}
	}
	
	/// <summary>
	/// Destroys the effects instead of pooling them, and clears Owner, so Init is needed again
	/// before any further use.
	/// </summary>
	public void ClearData()
	{		
		ClearReferenceCharacterEffect();
		Effects = null;
		PlayedEffect.Clear();
		if( _shadow.go != null ) Destroy( _shadow.go );
		_shadow.go =null;_shadow.tr = null;
		Owner = null;
	}
	
	int[] ActionDataIndexs = new int[ 10 ];

	
	/// <summary>
	/// Only set when the action has data; GetHitEffect reads it.
	/// </summary>
	ECharacterAction CurrentAction;
	
	public int Index;
	
	public List<string> MainAniNameList;
	
	public ActionData[] ActionDatas;
	
	CharacterEffect[][] Effects;
	
	public bool bMeleeSwitch=false;			// 스킬 모션 좌우 대칭 스위치
	
	public ProjectileInfo[] RangeAttackData;
	
	public Transform[] RangeSkillData;

	/// <summary>
	/// Effects shown and not yet faded out, so that a new action or StopCharacterEffect can switch
	/// them off together.
	/// </summary>
	List<CharacterEffect> PlayedEffect = new List<CharacterEffect>();
	
	Unit Owner;
	
	/// <summary>
	/// Returns 0 when the current action has no ActionData.
	/// </summary>
	public int GetHitEffect()
	{
		int iTempIndex = ActionDataIndexs[ (int)CurrentAction ];
		
		if( (iTempIndex < 0) || (ActionDatas == null) || (ActionDatas.Length <= iTempIndex) )
			return 0;
				
		return ActionDatas[ iTempIndex ].HitEffectIndex;
	}
	
	public void StopCharacterEffect()
	{
		StopAllCoroutines();
		
		for( int i = 0; i < PlayedEffect.Count; ++i)
			PlayedEffect[ i ].TurnOffEffect(0);	
		
		PlayedEffect.Clear();
	}
	
	/// <summary>
	/// An action without data returns at once, leaving CurrentAction and the effects that are
	/// playing untouched.
	/// </summary>
	public void PlayCharacterEffect( ECharacterAction Action )
	{
		int iTempIndex = ActionDataIndexs[ (int)Action ];
		if( (iTempIndex < 0) || (ActionDatas == null) || (ActionDatas.Length <= iTempIndex) )
			return;
		
		CurrentAction = Action;

		StopAllCoroutines();
		
		for( int i = 0; i < PlayedEffect.Count; ++i)
			PlayedEffect[ i ].TurnOffEffect(0);	
				
		PlayedEffect.Clear();
		
		// Previous effects are already stopped at this point; nothing new starts while the owner's
		// object is inactive.
		if( Owner.thisGameObject.activeSelf ==  false )
		{
			return;
		}
		
		for( int i = 0; i < ActionDatas[ iTempIndex ].FxDatas.Length; ++i )
		{	
			StartCoroutine( PlayEffectTime( iTempIndex , i ) );
		}
	}
	
	System.Collections.IEnumerator PlayEffectTime( int DataIndex, int FxIndex )
	{
		FxData Fx = ActionDatas[ DataIndex ].FxDatas[ FxIndex ];
		
		// 딜레이 후에 시작(기존 오브젝트에 등록된 다음에 시작하도록)
		yield return new WaitForSeconds(Fx.Delay);
		
		// Ends quietly if the owner died or the effects were pooled or cleared during the delay.
		if( Owner.isDied || Effects == null  )
			yield break;
		
		// Indices that fall outside Effects raise an exception carrying the owner's hero index and
		// model name.
		if( DataIndex < 0 || DataIndex >= Effects.Length )
			throw new System.NullReferenceException( "PlayEffectTime3 " + Owner.heroInfo.heroIndex + Owner.model.name);
		if( FxIndex < 0 || FxIndex >= Effects[ DataIndex ].Length )
			throw new System.NullReferenceException( "PlayEffectTime4 " + Owner.heroInfo.heroIndex + Owner.model.name);
		
		
		CharacterEffect CE = Effects[ DataIndex ][ FxIndex ];
				
		if( CE == null )
			yield break;		
		
		
		CE.PlayEffect(
		                Fx.Position,
						Fx.Rotation,
						Fx.Bone,
						Fx.bNotParent
					 );
					
		PlayedEffect.Add(CE);
		
		yield return new WaitForSeconds(Fx.LifeTime);
        
		// 종료 후에 회수
		if( Owner.isDied || Effects == null )
			yield break;

		// After LifeTime the effect fades over 1.5 seconds instead of vanishing at once.
		CE.TurnOffEffect(1.5f);
		PlayedEffect.Remove( CE );	
	}
	
	/// <summary>
	/// EventCount must be a valid index into RangeAttackData.
	/// </summary>
	public Vector3 GetAttackBoneLocation(int EventCount)
	{		
		if( RangeAttackData[EventCount].Bone != null )
		{
			return RangeAttackData[EventCount].Bone.position;
		}
		
		return Owner.GetCenterPosition();
	}
	
	public int GetProjectileIndex( int EventCount )
	{
		return RangeAttackData[EventCount].Index;
	}
	
	/// <summary>
	/// Ignored while the owner is looping a repeat animation; otherwise the event's int and float
	/// parameters go to Owner.Attack.
	/// </summary>
	private void AttackEvent(AnimationEvent animationEvent)
    {			
		if( Owner == null || Owner.isRepeatAnim )
			return;
					
		Owner.Attack( animationEvent.intParameter, animationEvent.floatParameter );
    }
	
	private void SkillEvent()
    {		
		if( Owner == null || Owner.isRepeatAnim )
			return;
					
		// A paused owner releases one pause caller before the skill fires.
		if( Owner.PauseState != Unit.EPauseState.None )
			Owner.GC.PauseCallerCount--;
		
		Owner.SkillActive();
    }
}
