/*
 * Wraps a pooled effect clone for one character. Awake caches its particle systems, records their
 * start speed, size and gravity, and hides the object. PlayEffect attaches it to a bone, to the
 * owner or to world space, and then shows it. TurnOffEffect either hides it at once or starts a
 * fade: Update stops emission, waits the fade time, then deactivates it. Pause freezes both the
 * particles and the fade timer.
 */
using UnityEngine;

public class CharacterEffect : MonoBehaviour
{
	[HideInInspector]
	public new GameObject cachedGameObject;
	
	[HideInInspector]
	public Transform cachedTransform;

	public Unit Owner;
	
	private ParticleSystem[] Psys;
	
	private bool bPause = false;

	struct SParticleInfo{
		public float startSpeed;
		public float startSize;
		public float gravityModifier;
	}
	/// <summary>
	/// Values recorded in Awake, one entry per Psys entry in the same order.
	/// </summary>
	private SParticleInfo[] PsysInfos;
	private float LifeTime = 0f;
	
	private bool bWaitDisable = false;
	
	/// <summary>
	/// Fade length in seconds; while it is above zero, Update adds time to LifeTime and compares
	/// the two.
	/// </summary>
	private float fSmothDisable = 0;
	
	private void Awake()
	{
		cachedTransform = transform;
        cachedGameObject = gameObject;
		
		Psys = cachedGameObject.GetComponentsInChildren<ParticleSystem>();
		PsysInfos = new SParticleInfo[ Psys.Length ];
		
		for( int i = 0; i < PsysInfos.Length; ++i)
		{
			PsysInfos[i].startSpeed = Psys[i].startSpeed;
			PsysInfos[i].startSize = Psys[i].startSize;
			PsysInfos[i].gravityModifier = Psys[i].gravityModifier;
		}
		
		cachedGameObject.SetActive( false );
	}
	
	/// <summary>
	/// When the owner's x scale differs, the owner's whole local scale is copied and the recorded
	/// particle values are restored.
	/// </summary>
	public void SetOwner( Unit ut)
	{
		Owner = ut;
		
		if( cachedTransform.localScale.x != Owner.tr.localScale.x )
		{
			cachedTransform.localScale = Owner.tr.localScale;
			
			if( Psys != null )
			{
				for( int i = 0; i < Psys.Length; ++i)
				{
					Psys[i].startSpeed = PsysInfos[i].startSpeed;
					Psys[i].startSize = PsysInfos[i].startSize;
					Psys[i].gravityModifier = PsysInfos[i].gravityModifier;
				}
			}
		}
	}
	
	/// <summary>
	/// An effect that is already showing is switched off first, so that it restarts. When a bone is
	/// given, bNotParent is ignored.
	/// </summary>
	public void PlayEffect( Vector3 vPosition, Vector3 vRotation, Transform tBone, bool bNotParent)
	{
		if( cachedGameObject.activeSelf )
			TurnOffEffect(0f);
		
		if( tBone != null )
		{
			cachedTransform.parent = tBone;
		}
		else if( Owner != null )
		{
			if( bNotParent == false )
			{
				cachedTransform.parent = Owner.tr;
			}
			else
			{				
				cachedTransform.parent = null;
				
				// An owner at (10,0,0) with no rotation and an offset of (0,1,0) places the effect
				// at world (10,1,0).
				vPosition = Owner.tr.TransformPoint( vPosition );				
				vRotation +=  Owner.tr.eulerAngles;				
			}
			
		}
		
		cachedTransform.localPosition = vPosition;			
		cachedTransform.localEulerAngles = vRotation;

		cachedGameObject.SetActive( true );
	}
	
	/// <summary>
	/// Also stops the fade timer, because Update returns early while bPause is set.
	/// </summary>
	public void Pause()
	{
		bPause = true;
		if( Psys != null ) 
		{
			for( int i = 0; i < Psys.Length; ++i)
			{
				Psys[i].Pause(true);
				Psys[i].Stop(true);
			}
		}
	}
	
	public void Resume()
	{
		bPause = false;
		if( Psys != null ) 
		{
			for( int i = 0; i < Psys.Length; ++i)
			{
				Psys[i].Pause(false);
				Psys[i].Play(true);
			}
		}
	}
	
	/// <summary>
	/// Zero or less deactivates at once. LifeTime is not reset here, so a second call during a fade
	/// keeps the time already counted.
	/// </summary>
	public void TurnOffEffect(float fSmothDisableTime = 0)
	{
		fSmothDisable = fSmothDisableTime;
		
		if( fSmothDisable <= 0f )
		{
			DeActive();
		}
	}
	
	/// <summary>
	/// Emission is turned back on so the next PlayEffect emits, and the object is unparented from
	/// the bone or owner.
	/// </summary>
	void DeActive()
	{
		fSmothDisable = 0;
		LifeTime = 0;
		bWaitDisable = false;
		
		if( cachedGameObject.activeSelf ) 
			cachedGameObject.SetActive(false);
		
		if( Psys != null ) 
		{
			for( int i = 0; i < Psys.Length; ++i)
				Psys[i].enableEmission = true;
		}
		
		cachedTransform.parent = null;
	}
	
	void Update()
	{
		if( bPause ) return;
		
		// With a fade of 1.5, the first frame turns emission off so live particles can finish, and
		// the first frame after 1.5 seconds deactivates the object.
		if( fSmothDisable > 0 )
		{			
			LifeTime += Time.deltaTime;
			
			if( LifeTime > fSmothDisable )
			{
				DeActive();
				return;
			}	
			else if( bWaitDisable == false )
			{
				if( Psys != null )
				{
					for( int i = 0; i < Psys.Length; ++i)
						Psys[i].enableEmission = false;
					bWaitDisable = true;
				}				
			}	
		}
		
		// An owner's death cuts the effect off regardless of any fade.
		if( Owner != null && Owner.isDied )
		{
			DeActive();
		}

	}
}
