/*
 * Plays the star reveal for a grade: each star scales in one after another, then all of them move
 * together, and the combined star sprite is switched on last. UpdateStarIcon sets the tween delays
 * and starts the per-star sound, and DelayDrawStarIcon must come after it, since it waits on the
 * delay that UpdateStarIcon computes.
 */
using UnityEngine;
using System.Collections;

public class UIAnimStar : MonoBehaviour {

	[SerializeField]
	private TweenScale[] 		twScale 		= null;
	[SerializeField]
	private TweenTransform[]	twTransform		= null;

	private float 			fDelayDrawDuration;

	[SerializeField]
	private float fScaleDuration	= 0.3f;
	[SerializeField]
	private float fMoveDuration		= 0.2f;
	[SerializeField]
	private float fExtraDuration	= 0.1f;

	[SerializeField]
	private UISprite		SpStarIcons= null;
	
	private int iStarGrade;

	// Use this for initialization
	void Awake () {
	
		// Indexes twTransform with twScale's indices, so twTransform must be at least as long as
		// twScale.
		for( int i=0; i<twScale.Length; i++ )
		{
			twTransform[i].duration = fMoveDuration;

			twScale[i].duration = fScaleDuration;
			twScale[i].ResetToBeginning( );
		}
		// 별 표시되는 갯수도 정해지지 않았는데, 미리 그리게 되면, etc 찾을 수가 없다. 
		if( SpStarIcons.enabled) SpStarIcons.enabled  = false;
	}
	void Start () {
		if( SpStarIcons.enabled) SpStarIcons.enabled  = false;
	}

	public void UpdateStarIcon( int InStarGrade )
	{
		iStarGrade = InStarGrade;

		// Tween Scale Fx에 단발 딜레이 처리를 추가한다. 
		for( int i=0; i< InStarGrade; i++ )
		{
			// Staggers the stars by one scale duration: with the default 0.3, the third star (i =
			// 2) starts at 0.6 s.
			twScale[i].delay = (fScaleDuration* i);
		}	
		// Tween Scale Fx와 Tween Move Fx 간 개별 처리 시차가 필요함.
		int starFxCutCount = InStarGrade - 1;
		// Moves start after the last star's scale ends, plus the extra gap: grade 3 gives 0.3 +
		// 0.6 + 0.1 = 1.0 s, and the sprite is drawn at 1.1 s.
		float fFxDuration = twScale[starFxCutCount].duration + twScale[starFxCutCount].delay + fExtraDuration;
		for( int i=0; i< InStarGrade; i++ )
		{
			twTransform[i].delay = fFxDuration;
		}
		// 최종적으로 별을 그릴 Delay 처리를 수행한다. 
		fDelayDrawDuration = fFxDuration + 0.1f;

		StartCoroutine( SoundCallTick() );
	}

	public void DelayDrawStarIcon( )
	{
		StartCoroutine( DelayDrawStarIconTick( ) );
	}

	IEnumerator SoundCallTick( )
	{
		yield return null;

			Singleton<SoundManager>.instance.Active( null , SoundKeys.sound_combination_success_item , eSoundType.SoundsUI );

		int i =1;
		while( i< iStarGrade )
		{
			yield return new WaitForSeconds( fScaleDuration );

				Singleton<SoundManager>.instance.Active( null , SoundKeys.sound_combination_success_item , eSoundType.SoundsUI );
			i++;
		}
	}

	IEnumerator DelayDrawStarIconTick( )
	{
		yield return new WaitForSeconds( fDelayDrawDuration );

			Singleton<SoundManager>.instance.Active( null , SoundKeys.sound_looby_result_complete , eSoundType.SoundsUI );

		if( !SpStarIcons.enabled) SpStarIcons.enabled  = true;
	}
}
