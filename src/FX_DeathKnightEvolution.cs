/*
 * Plays the death knight evolution sequence for one hero. OpenUI stores the hero and the previous
 * hero index, starts a screen fade and fills the labels and star sprites. The fade's
 * EndFadeOut_AnimEffectStart callback swaps the main UI for the summon UI and starts TickRoutinue.
 * The coroutine shows the old model, shrinks it, swaps in the new model and reveals the hero info.
 * OnClickSkip jumps straight to that end state. OnClickConfirm fades to CloseUI, which restores
 * the main UI, clears mRefHeroInfo and runs the completion callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class FX_DeathKnightEvolution : MonoBehaviour
{
	
	#region UI Components
	
	//Main UIElements
	[SerializeField] private GameObject GmMainUI;
	[SerializeField] private GameObject GmSummonUI;
	
	//Button
	[SerializeField] private UIButton BtCanSkip;
	[SerializeField] private UIButton BtConfirm;
	
	//Item
	[SerializeField] private GameObject[] GoStarAni = null;
	
	//Info
	[SerializeField] private UILabel LbHeroName = null;
	[SerializeField] private UILabel LbTitleName = null;
	
	[SerializeField] private ButtonRace			HeroRaceInfo	  = null;
	[SerializeField] private ButtonConstellation HeroStarInfo	  = null;
	[SerializeField] private ButtonHeroClass		HeroClassInfo	  = null;
	[SerializeField] private HeroBirthGradeMark	HeroBirthGradeInfo = null;

	[SerializeField] private GameObject		   FxDeathKngight		  = null;
	
	[SerializeField] private GameObject		   DeathKnightHeroPos = null;
	
	#endregion
	
	/// <summary>
	/// Star sprite name pattern. The number is padded to two digits, so 4 becomes loading_img_04.
	/// </summary>
	private static readonly string StarImgName = "loading_img_{0:D2}";
	
	/// <summary>
	/// Set by OpenUI and read by the coroutine and the skip path; CloseUI sets it back to null.
	/// </summary>
	HeroInfo		mRefHeroInfo = null;
	int				iOldHeroIndex = 0;
	EmptyDelegate	OnCompleteEffect = null;
	
	/// <summary>
	/// Hooks the empty BlockBackKey into the lobby escape callback only while this component is
	/// enabled; OnDisable removes it again.
	/// </summary>
	void OnEnable()
	{
		if ( null != MainLobbyController.mc )
			MainLobbyController.mc.EscapeFunc += this.BlockBackKey;	
	}
	
	void OnDisable()
	{
		if ( null != MainLobbyController.mc )
			MainLobbyController.mc.EscapeFunc -= this.BlockBackKey;	
	}
	
	private void BlockBackKey()
	{
	
	}

	public void OpenUI( HeroInfo InInfo, int InOldHeroIndex, BoolDelegate OnCallbackDeactiveMainUI, EmptyDelegate OnCallbackCompleteEffect = null )
	{
		mRefHeroInfo = InInfo;
		iOldHeroIndex = InOldHeroIndex;

		// Turns off any effect left from an earlier run, so it isn't showing before TickRoutinue
		// turns it back on.
		if ( FxDeathKngight.activeSelf == true )
			FxDeathKngight.SetActive( false );
		
		ScreenChanger.GetScreenChanger().FadeOutIn( null, OnCallbackDeactiveMainUI, 0.2f, 0.05f, CompletedFade_AnimEffectStart, EndFadeOut_AnimEffectStart );
		
		OnCompleteEffect = OnCallbackCompleteEffect;
		
		UpdateHeroInfo();
		
		BtCanSkip.cachedGameObject.SetActive(true);
		BtConfirm.cachedGameObject.SetActive(false);
	}
	
	void UpdateHeroInfo()
	{
		int				iInfoIndex		= mRefHeroInfo.heroIndex;
	
		ResCreature		refResCreature	= Singleton<ResourceManager>.instance.GetResCreature( iInfoIndex );

		LbHeroName.text = Utility.Game.GetDeathKnightNameFormatString( refResCreature, 1 );
		
		int				iBirthGrade		= HeroInfo.GetDisplayNameHeroBirthGrade( iInfoIndex );
		LbTitleName.text = HeroBirthGradeMark.GetTitleNameHeroBirthGrade(iBirthGrade);
		
		LbTitleName.gradientTop		= Utility.ColorTable.GetHeroBirthGradeColor( iBirthGrade );
		LbTitleName.gradientBottom	= Utility.ColorTable.GetHeroBirthGradeBottomColor( iBirthGrade );

		HeroRaceInfo.SetData( refResCreature.Race, iInfoIndex );
		HeroStarInfo.SetData( refResCreature.Constellation, false );
		HeroClassInfo.SetData( refResCreature.Class );
		HeroBirthGradeInfo.SetData( refResCreature.ShowingGrade);
		LbTitleName.cachedGameObject.SetActive( false );

		// Sprite number from awakening: 0 gives 3, 1 gives 4, 2 gives 6 and 3 gives 5. The listed
		// material-style types always use 8.
		int nModelGradeIndexValue = mRefHeroInfo.awakening + 3;

		if (refResCreature.Type == ResCreature.eType.MaterialCharacter || refResCreature.Type == ResCreature.eType.EvolutionCharacter ||
			refResCreature.Type == ResCreature.eType.EXPCharacter || refResCreature.Type == ResCreature.eType.TranscendCharacter || 
			refResCreature.Type == ResCreature.eType.Wishcharacter)
		{
			nModelGradeIndexValue = 8;
		}
		else if (mRefHeroInfo.awakening == 2)
		{
			nModelGradeIndexValue += 1;
		}
		else if (mRefHeroInfo.awakening == 3)
		{
			nModelGradeIndexValue -= 1;
		}

		// sharedSB is a shared builder, so it is emptied before use and again after.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat( StarImgName, nModelGradeIndexValue );

		// Star objects start at grade 2, so grade g uses GoStarAni[g - 2]. Grade 1 has no star
		// object and gets no sprite.
		if ( 1 < mRefHeroInfo.grade )
		{
			UISprite[] arrSp = GoStarAni[mRefHeroInfo.grade - 2].GetComponentsInChildren<UISprite>();
			for (int i=0; i<arrSp.Length; ++i)
			{
				arrSp[i].spriteName = Utility.Game.sharedSB.ToString();
			}
		}

		Utility.Game.sharedSB.Length = 0;

		// All stars are hidden here; ShowHeroInfo later turns on only the one for this grade.
		for (int i=0; i<GoStarAni.Length; ++i)
		{
			GoStarAni[i].SetActive(false);
		}
	}
	
	void CloseUI( bool bInit )
	{
		GmMainUI.SetActive(true);
		GmSummonUI.SetActive(false);
		mRefHeroInfo = null;
		
		Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
		Singleton_AssetUI<ModelViewController>.instance.CloseBackground();
		
		Singleton<AccountInfo>.instance.ShowPopupRewardable();
		if(OnCompleteEffect != null)
			OnCompleteEffect();
	}
	
	void EndFadeOut_AnimEffectStart()
	{
		GmMainUI.SetActive(false);
		GmSummonUI.SetActive(true);
		
		Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
		Singleton_AssetUI<ModelViewController>.instance.SetBG( ModelViewController.eBGKind.DeathKnight );
		
		StartCoroutine( TickRoutinue() );
	}
	
	void CompletedFade_AnimEffectStart()
	{
	}
	
	/// <summary>
	/// Timeline: the old model appears at full scale with the effect on. At 0.8s it shrinks to 0.6
	/// over 1.2s. At 2.8s the new model replaces it and grows back over 0.4s while the info
	/// appears. At 3.5s skip gives way to confirm and the last music resumes.
	/// </summary>
	IEnumerator TickRoutinue()
	{
		Singleton<SoundManager>.instance.Active( null, SoundKeys.sound_deathknihgt_contract, eSoundType.SoundsUI);
	
		DeathKnightHeroPos.SetActive( true );
		DeathKnightHeroPos.transform.localScale = Vector3.one;
		Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMngGrowup(iOldHeroIndex, DeathKnightHeroPos.transform, false);
		FxDeathKngight.SetActive( true );

		yield return new WaitForSeconds(0.8f);
		
		TweenScale.Begin(DeathKnightHeroPos, 1.2f, Vector3.one*0.6f);
		
		yield return new WaitForSeconds(2f);
		
		Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMngGrowup(mRefHeroInfo.heroIndex, DeathKnightHeroPos.transform, true);
		TweenScale.Begin(DeathKnightHeroPos, 0.4f, Vector3.one);
		ShowHeroInfo();
		
		yield return new WaitForSeconds(0.7f);
		
		BtCanSkip.cachedGameObject.SetActive(false);
		BtConfirm.cachedGameObject.SetActive(true);
		Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1f);
	}
	
	void ShowHeroInfo()
	{
		LbHeroName.cachedGameObject.SetActive( true );
		HeroBirthGradeInfo.cachedGameObject.SetActive(true);
		
		if ( 1 < mRefHeroInfo.grade )
			GoStarAni[mRefHeroInfo.grade - 2].SetActive( true );
			
		Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get( LocKeys.ResetSkillPoint ), DefaultTooltipModule.TooltipMessageType.SystemMessage, 1.3f /*Tick*/, true);
	}
	
	public void OnClickSkip()
	{
		// Stops TickRoutinue wherever it is, so the steps below reproduce its end state in one go.
		// Here the new model is attached with a null parent instead of DeathKnightHeroPos.
		StopAllCoroutines();
		
		if ( FxDeathKngight.activeSelf == true )
			FxDeathKngight.SetActive( false );
		
		Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMngGrowup(mRefHeroInfo.heroIndex, null, true);
		ShowHeroInfo();
		
		BtCanSkip.cachedGameObject.SetActive(false);
		BtConfirm.cachedGameObject.SetActive(true);
		Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1f);
	}
	
	public void OnClickConfirm()
	{
		ScreenChanger.GetScreenChanger().FadeOutIn( null, CloseUI, 0.2f, 0.05f, null, null );
	}
}
