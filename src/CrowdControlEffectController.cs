/*
 * Shows a crowd-control state on a unit. Play sets the outline colour for the state, spawns the
 * matching pooled effect and looping animation, and for Airborne lifts the model in a rise, hover
 * and fall coroutine. Tick, started on enable, checks every 0.1 seconds and calls StopEffect once
 * EndTime has passed and StopAfterEffect, which removes the outline, once EndTimeAfterEffect has
 * passed. Update keeps the model from sinking below its recorded default height. SetOwner must run
 * before Play.
 */
using System.Collections;
using UnityEngine;

public class CrowdControlEffectController : MonoBehaviour
{
	public static class ColorTable
	{
		/// <summary>
		/// Indexed by the int value of Unit.ECrowdControl, so the order must match that enum; a
		/// value past the end throws.
		/// </summary>
		public static readonly Color[] colors = {
		                    	                	new Color(1.0f, 1.0f, 1.0f),		// None

		                    	                	new Color(0.0745098f, 0.5686275f, 0.91764706f, 1f),			// Freeze
		                    	                	new Color(0.8666667f, 0.12156863f, 0.12156863f, 1f),		// Stun
		                    	                	new Color(0.5647059f, 0.5411765f, 0.5254902f, 1f),			// Petrification

		                    	                	new Color(0.9019608f, 0.8117647f, 0.12156863f, 1f),			// Silence
		                    	                	new Color(0.047058824f, 0.6313726f, 0.27058825f, 1f),		// Posion
		                    	                	new Color(0.5176471f, 0.21960784f, 0.83137256f, 1f),		// Blind
		                    	                	new Color(0.9098039f, 0.4f, 0.12156863f, 1f),				// Airborne
		                    	                	
		                                	};


		public static Color GetColor(Unit.ECrowdControl InCC)
		{
			int iIndex = (int)InCC;

			return colors[iIndex];
		}
	}


	private Unit Owner;
	private Effect effect;

	/// <summary>
	/// Absolute Time.time values; 0 means no stop is pending.
	/// </summary>
	private float EndTime = 0;
	private float EndTimeAfterEffect = 0;

	private Unit.ECrowdControl CurrentCC = Unit.ECrowdControl.None;

	private Effect EffectCC = null;
    private static readonly string shaderColorName = "_OutlineColor";

    private Vector3 vDefaultLocalPosition;

	
	public float fHoveringSpeed = 2f;
	public float fHoveringHeight =  0.15f;
	/// <summary>
	/// Seconds taken by the rise and, separately, by the fall.
	/// </summary>
	public float fMoveYTime = 0.3f;
	
	private float fAirboneHeight =  1f;
	
	private Transform ModelTransform;

	/// <summary>
	/// Parallel to ColorTable.colors; slot 0 stands for None.
	/// </summary>
	private static readonly int[] EffectIndices = { 0, (int)EffectNumber.eCrowdFX.Freeze, (int)EffectNumber.eCrowdFX.Stern, (int)EffectNumber.eCrowdFX.Petrification,
		                                    (int)EffectNumber.eCrowdFX.Silence, (int)EffectNumber.eCrowdFX.Posion,  (int)EffectNumber.eCrowdFX.Blind, (int)EffectNumber.eCrowdFX.Airborne };
	/// <summary>
	/// Because the coroutine is started in OnEnable, Tick runs again each time the component is
	/// enabled.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine( Tick() );
	}
	public void SetOwner(Unit InOwner)
	{
		Owner = InOwner;
		
		// Recorded before any airborne movement, as the ground height for all later clamping.
		vDefaultLocalPosition = Owner.model.transform.localPosition;
		ModelTransform = Owner.model.transform;
	}
	
	public void Clear()
	{
		StopEffect();
		StopAfterEffect();

		CurrentCC = Unit.ECrowdControl.None;
	}
	
	public void Play(Unit.ECrowdControl InCC, float fEndTime, float fEndTimeAfterEffect )
	{		
		EndTime = fEndTime; 
		EndTimeAfterEffect = fEndTimeAfterEffect;
        
        Owner.AddShaderType(Unit.ShaderType.Outline);
        Color tColor = ColorTable.GetColor(InCC);
        tColor.a = 0.6f;

        if (Owner.GetMaterial() != null)
        {
            Owner.GetMaterial().SetColor(shaderColorName, tColor);
        }
        // The same state only refreshes the end times and recreates the effect if it is missing; a
        // different state stops the old one first.
        if (CurrentCC == InCC)
        {
            if (EffectCC == null)
            {
                PlayEffect();
            }
        }
        else
        {
            StopEffect();
			
            CurrentCC = InCC;
            PlayEffect();
        }

		PlayAction();
	}

	public void StopAfterEffect()
	{
        Owner.RemoveShaderType(Unit.ShaderType.Outline);
    }
	
	int iAirboneState = 0;	// 0: none 1:start 2:while 3:fall 
	
	IEnumerator airboneAction = null;
	
	/// <summary>
	/// A new airborne coroutine starts only when none is running or the unit is falling; during the
	/// rise or hover, the running coroutine picks up the new EndTime.
	/// </summary>
	void PlayAction()
	{
		if( CurrentCC == Unit.ECrowdControl.Airborne )
		{			
			IEnumerator action = Airbone();	
			
			if( iAirboneState == 0 )
			{
				airboneAction = action;
				StartCoroutine( action );
			}
			else if( iAirboneState == 3 )
			{
				if( airboneAction != null )
					StopCoroutine( airboneAction );
				airboneAction = action;
				StartCoroutine( action );	
			}
		}
	}

	void StopAnimation()
	{
		Owner.EndRepeatAnimation();
	}

	void PlayAnimation()
	{		
		DamageAnimationController.CrowdControlInfo CCInfo = null;
		
		if(  Owner.daController != null  )
			CCInfo = Owner.daController.GetCrowdControlInfo( CurrentCC );
			
		if(  CCInfo != null  )
		{
			// Frame numbers are divided by 30 to get seconds: frame 15 becomes 0.5.
			Owner.RepeatAnimation( CCInfo.AnimName,  CCInfo.RepeatStartFrame/30.0f,   CCInfo.RepeatEndFrame/30.0f, CCInfo.RepeatScale);
		}
		else if( CurrentCC == Unit.ECrowdControl.Freeze || CurrentCC == Unit.ECrowdControl.Petrification )
		{
			Owner.RepeatAnimation( "Idle", 0, 0, 0);

		}
		else
		{
			Owner.PlayAnimation( "Idle", 1f, 0.2f, true );
		}
	}
	
	void PlayEffect()
	{
		EffectCC = Singleton<EffectPool>.instance.CreateCrowdEffect( (EffectNumber.eCrowdFX)EffectIndices[(int)CurrentCC], Owner, gameObject );
		
		PlayAnimation();
	}
	
	/// <summary>
	/// The speed makes alpha reach 0.5, the peak of sin(π·alpha), after fMoveYTime: with 0.3
	/// seconds, the speed is about 1.667 per second.
	/// </summary>
	IEnumerator Airbone()
	{
		// y 상승
		float fMoveYSpeed = (1f/2f)/fMoveYTime;	
		
		float fStart = Time.time;
		
		Transform tr_owner = Owner.model.transform;
		 
		
		float fDelta = tr_owner.localPosition.y - vDefaultLocalPosition.y;
		
		
		fDelta =  Mathf.Clamp( fDelta, 0, fAirboneHeight );
		
		// Resumes from the current height: for a height of 0.5 out of 1, asin gives π/6, so dad =
		// 1/6 and fStart moves back 0.1 seconds, which puts alpha at 1/6 and sin at 0.5.
		float dad = Mathf.Asin(fDelta/fAirboneHeight) / Mathf.PI;

		fStart -= dad/(1f/2f) * fMoveYTime;
		
		Vector3 pos = vDefaultLocalPosition;
		float fDefaultY = vDefaultLocalPosition.y;
		
		iAirboneState = 1;
		
		while( true )
		{	
			float fAlpha = (Time.time - fStart) * fMoveYSpeed;
			
			if( fAlpha >= (1f/2f) )
				fAlpha = (1f/2f );
			
			pos.y = fDefaultY + Mathf.Sin( (Mathf.PI * fAlpha)  ) * fAirboneHeight;
			tr_owner.localPosition = pos;			

			if( fAlpha >= (1f/2f) )
				break;
			else
				yield return null;
		}
		
		// hovering		
		float fHoveringStartTime = Time.time;
		float fHoveringStartY = pos.y;
		
		// Hovering ends fMoveYTime before EndTime, so the fall ends at about EndTime.
		float fHoveringEndTime = EndTime - fMoveYTime;
		
		iAirboneState = 2;
		
		while( true )
		{
			// A change to another state ends hovering early and starts the fall.
			if( CurrentCC != Unit.ECrowdControl.Airborne )
				break;
			
			// EndTime이 변경되었을 경우 체크하기 위해서 
			fHoveringEndTime = EndTime - fMoveYTime;				
			
			if( fHoveringEndTime <= Time.time ) break;
			
			float fAlpha = (Time.time - fHoveringStartTime);						
			
			pos.y = fHoveringStartY + Mathf.Sin(  (Mathf.PI * fAlpha) * fHoveringSpeed ) * fHoveringHeight;
			tr_owner.localPosition = pos;
			
			yield return null;
		}
		
		// y 하강
		fStart = Time.time;
		iAirboneState = 3;
		while( true )
		{	
			float fAlpha = (Time.time - fStart) * fMoveYSpeed;
			
			if( fAlpha >= (1f/2f) )
				fAlpha = (1f/2f );

			// The cosine goes from 1 to 0 as alpha goes to 0.5, bringing the model down over
			// fMoveYTime.
			pos.y = fDefaultY + Mathf.Cos( (Mathf.PI * fAlpha) ) * fAirboneHeight;
			
			if( fDefaultY > pos.y )
				pos.y = fDefaultY;
			
			tr_owner.localPosition = pos;

			if( fAlpha >= (1f/2f) )
				break;
			else
				yield return null;
		}		

		tr_owner.localPosition = vDefaultLocalPosition;
		
		iAirboneState = 0;
	}
	
	void Update()
	{
		if( ModelTransform != null )
		{
			if( ModelTransform.localPosition.y < vDefaultLocalPosition.y )
			{
				ModelTransform.localPosition = vDefaultLocalPosition;
			}
		}
	}

	/// <summary>
	/// Freeze and Petrification effects turn off at once; others fade over 0.1 seconds. For
	/// Airborne the model is also moved down by fAirboneHeight, and Update lifts it back if that
	/// puts it below the default height.
	/// </summary>
	public void StopEffect()
	{
		float fLifeTime = 0.1f;
		
		if( CurrentCC == Unit.ECrowdControl.Petrification ||  CurrentCC == Unit.ECrowdControl.Freeze )
			fLifeTime = 0f;
		
		if( EffectCC != null )
			EffectCC.TurnOffEffect( fLifeTime, false );
		
		EffectCC = null;
		
		StopAnimation();
		
		if( CurrentCC == Unit.ECrowdControl.Airborne )
		{				
			Vector3 vPos = Owner.model.transform.localPosition;
			vPos.y -= fAirboneHeight;
			Owner.model.transform.localPosition = vPos;
		}
	}

	

	/// <summary>
	/// Polls every 0.1 seconds, so stops happen up to about 0.1 seconds after the end times.
	/// </summary>
	IEnumerator Tick( )
	{
		while( true )
		{
			if( Owner != null )
			{
				if( EndTime > 0 && EndTime < Time.time )
				{
					StopEffect();
					EndTime = 0;
				}
				
				if( EndTimeAfterEffect > 0 && EndTimeAfterEffect < Time.time )
				{
					StopAfterEffect();
					EndTimeAfterEffect = 0;
				}
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
}
