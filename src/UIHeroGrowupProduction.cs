/*
 * Plays the result sequence shown after a hero evolves or awakens. OpenUI stores the hero and
 * growth type, prepares the name, star sprite and up to three ability messages, then starts a
 * screen fade whose EndFadeOut callback shows this panel, hides the hero management UI and top
 * info, and starts one of two timed coroutines. Each coroutine reveals effects, the model, the
 * name, the grade and the stars in stages, then shows Confirm, pops the stored messages as
 * tooltips and resumes the last music. Skip exists only for evolution and jumps straight to that
 * end state. Confirm fades again with CloseUI as the callback, which restores the lobby UI and
 * posts a system chat message.
 */
using UnityEngine;
using System.Collections;

public class UIHeroGrowupProduction : MonoBehaviour
{
	/// <summary>
	/// Filled on the first read of cachedGameObject, so later reads skip the gameObject lookup.
	/// </summary>
	protected GameObject mGo;
	[UnityEngine.HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	public UIHeroMngMain	   HeroMain;
	public UILabel			   LbHeroName;
	public HeroBirthGradeMark  HeroBirthGradeInfo;
	public UIButton BtConfirm;
	public UIButton BtSkip;
	public GameObject[] GoStarAni;
	public GameObject FxEvolution_Normal;
	public GameObject FxEvolution_Up;
	public GameObject FxAwaken;
	public GameObject AwakeHeroPos;

	private UIHeroMngState_Growup.EGrowType eGrowType;
	private HeroInfo heroInfo;
	/// <summary>
	/// Set in SetHeroInfo; chooses FxEvolution_Up over FxEvolution_Normal in
	/// CorProduction_Evolution.
	/// </summary>
	private bool EvolutionBirthGradeUp;
	/// <summary>
	/// Slots are read in order by ShowAddAbility. Evolution uses 0 for the headline, 1 for a new
	/// skill and 2 for a transcend level-up. Awakening uses 0 and 1 for the first two description
	/// lines. Empty slots are skipped.
	/// </summary>
	private string[] strAddAbilityMsg = new string[3] { string.Empty, string.Empty, string.Empty };
	/// <summary>
	/// D2 pads to two digits, so awakePos 5 gives "loading_img_05".
	/// </summary>
	private static readonly string StarImgName = "loading_img_{0:D2}";

	/// <summary>
	/// Adds an empty handler to the lobby escape event while this panel is enabled. OnDisable
	/// removes it, so it does not stay registered once the panel hides.
	/// </summary>
	void OnEnable ()
	{
		if (MainLobbyController.mc != null)
		{
			MainLobbyController.mc.EscapeFunc += BlockBackKey;
		}
	}
	void OnDisable ()
	{
		if (MainLobbyController.mc != null)
		{
			MainLobbyController.mc.EscapeFunc -= BlockBackKey;
		}
	}
	void BlockBackKey () { }


	public void OpenUI (HeroInfo hInfo, UIHeroMngState_Growup.EGrowType GrowType)
	{
		// Both fields must be set before SetHeroInfo and SetAddAbilityMessage, which read them.
		heroInfo = hInfo;
		eGrowType = GrowType;

		SetHeroInfo();
		SetAddAbilityMessage();

		// Fade timing arguments are 0.2 and 0.2 / 4 = 0.05.
		ScreenChanger.GetScreenChanger().FadeOutIn
			(null, null, 0.2f, 0.2f / 4.0f, CompletedFade, EndFadeOut);

		Singleton<MusicManager>.instance.StopAllMusic(1.0f);
	}

	void EndFadeOut ()
	{
		// Activation must come before StartProduction, because Unity cannot start a coroutine on
		// an inactive GameObject.
		cachedGameObject.SetActive(true);
		HeroMain.ActiveHeroMngUI(false);
		Singleton_AssetUI<ModelViewController>.instance.SetBG
			(eGrowType == UIHeroMngState_Growup.EGrowType.Evolution ? 
			ModelViewController.eBGKind.HeroGrowup_Evolution : ModelViewController.eBGKind.HeroGrowup_Awake);

		MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(false);

		StartProduction ();
	}
	void CompletedFade () { }

	public void CloseUI (bool bInit)
	{
		cachedGameObject.SetActive(false);

		// With bInit true the panel is only hidden; lobby UI, reward popup and chat message are
		// skipped.
		if (bInit)
			return;

		HeroMain.ActiveHeroMngUI(true);
		HeroMain.HeroListBottom.ResetHeroCategoryData(true);
		Singleton<AccountInfo>.instance.ShowPopupRewardable();

		if (eGrowType == UIHeroMngState_Growup.EGrowType.Evolution)
		{
			Singleton<ChatManager>.instance.SendSystem_Evolution(heroInfo);
		}
		else
		{
			Singleton<ChatManager>.instance.SendSystem_Awaken(heroInfo);
		}

		MainLobbyController.mc.TopInfo.cachedGameObject.SetActive(true);
	}

	public void OnClick_Confirm ()
	{
		ScreenChanger.GetScreenChanger().FadeOutIn(null, CloseUI, 0.2f, 0.2f / 4.0f);
	}
	public void OnClick_Skip ()
	{
		// Awakening has no skip path, so the full awakening coroutine always plays.
		if (eGrowType != UIHeroMngState_Growup.EGrowType.Evolution)
			return;

		// Stops the running evolution coroutine, then repeats its later steps so the end state
		// matches a full run.
		StopAllCoroutines();

		Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMngGrowup(heroInfo.heroIndex);
		LbHeroName.cachedGameObject.SetActive(true);
		HeroBirthGradeInfo.cachedGameObject.SetActive(true);
		// Star objects are indexed by grade minus 2, so grade 3 uses element 1; grade must be at
		// least 2 and within the array.
		GoStarAni[heroInfo.grade-2].SetActive(true);
		BtConfirm.cachedGameObject.SetActive(true);
		BtSkip.cachedGameObject.SetActive(false);
		ShowAddAbility();

		Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1.0f);
	}

	void SetHeroInfo ()
	{
		// True only for evolution when the current grade equals the birth grade from
		// GetHeroBirthGrade.
		EvolutionBirthGradeUp = eGrowType == UIHeroMngState_Growup.EGrowType.Evolution &&
								heroInfo.grade == HeroInfo.GetHeroBirthGrade(heroInfo.heroIndex);

		ResCreature	resHero = Singleton<ResourceManager>.instance.GetResCreature(heroInfo.heroIndex);

		if(heroInfo.DeathKnightLevel > 0)
		{
			LbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(resHero, heroInfo.DeathKnightLevel);
		}
		else
		{
			LbHeroName.text = resHero.Name;
		}
		
		HeroBirthGradeInfo.SetData(resHero.ShowingGrade);

		// Character types such as material, EXP or transcend always use 8. Other heroes use
		// awakening + 3, but swap the middle values: awakening 0 gives 3, 1 gives 4, 2 gives 6, 3
		// gives 5.
		int awakePos = heroInfo.awakening + 3;
		if(resHero.Type == ResCreature.eType.MaterialCharacter 
			|| resHero.Type == ResCreature.eType.EvolutionCharacter
			|| resHero.Type == ResCreature.eType.EXPCharacter
			|| resHero.Type == ResCreature.eType.TranscendCharacter
			|| resHero.Type == ResCreature.eType.Wishcharacter)
		{
			awakePos = 8;
		}
		else
		{
			if (heroInfo.awakening == 2)
				++awakePos;
			else if (heroInfo.awakening == 3)
				--awakePos;		
		}
		

		// sharedSB is shared through Utility.Game, so it is cleared both before and after use.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(StarImgName, awakePos);
		// Only the current grade's star object gets the sprite. All star objects are then hidden
		// until the production shows one.
		UISprite[] starSprite = GoStarAni[heroInfo.grade-2].GetComponentsInChildren<UISprite>();
		for (int i=0 ; i<starSprite.Length ; ++i) 
		{
			starSprite[i].spriteName = Utility.Game.sharedSB.ToString();
		}
		Utility.Game.sharedSB.Length = 0;

		for (int i = 0; i < GoStarAni.Length; ++i)
			GoStarAni[i].SetActive(false);
	}

	void SetAddAbilityMessage ()
	{
		// Clears every slot so messages from a previous opening do not carry over.
		for (int i = 0; i < strAddAbilityMsg.Length; ++i)
			strAddAbilityMsg[i] = string.Empty;

		ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature(heroInfo.heroIndex);
		if (eGrowType == UIHeroMngState_Growup.EGrowType.Evolution)
		{
			strAddAbilityMsg[0] = Utility.Game.AppendForamtString(Localization.Get(LocKeys.Msg_HeroEvolutionFirstMsg), resHero.Name);

			// Later matches overwrite earlier ones, so a leader skill beats a hero skill, which
			// beats a normal skill. If nothing matches, the index stays 0 and slot 1 is filled
			// only if GetResSkill(0) returns a skill.
			int iSkillIndex = 0;
			for (int i = 0; i < 4; ++i)
			{
				int usableGrade = resHero.GetUsableGrade_Skill(i);
				if (usableGrade == heroInfo.grade)
				{
					iSkillIndex = resHero.GetSkill(i);
					break;
				}
			}

			for (int i = 0; i < 2; ++i)
			{
				int usableGrade = resHero.GetUsableGrade_HeroSkill(i);
				if (usableGrade == heroInfo.grade)
				{
					iSkillIndex = resHero.GetHeroSkill(i);
					break;
				}
			}

			if (resHero.UsableGrade_LeaderSkill == heroInfo.grade)
				iSkillIndex = resHero.LeaderSkill;

			ResSkill resAddSkill = Singleton<ResourceManager>.instance.GetResSkill(iSkillIndex);
			if (resAddSkill != null)
			{
				int iLevel = heroInfo.GetEnchantSkillLevel(resAddSkill.Index);
				strAddAbilityMsg[1] = Utility.Game.AppendForamtString(Localization.Get(LocKeys.Msg_HeroGetNewSkill), 
					Utility.Game.GetEnchantSkillNameFormatString(resAddSkill, iLevel));
			}

			// Compares the transcend level stored in the evolution packet with the hero's current
			// level. For example, 1 versus 2 fills slot 2.
			NetWork_HeroEvolution netHeroEvolution =
				(NetWork_HeroEvolution)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_EVOLUTION);

			if (netHeroEvolution.iPretranscendLevel < heroInfo.transcendLevel)
			{
				Utility.Game.sharedSB.Length = 0;
				Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_HeroTranLevelUp), 
					resHero.Name, netHeroEvolution.iPretranscendLevel, heroInfo.transcendLevel);
				strAddAbilityMsg[2] = Utility.Game.sharedSB.ToString();
				Utility.Game.sharedSB.Length = 0;
			}
		}
		else
		{
			ResHeroAwake resAwake = Singleton<ResourceManager>.instance.GetResHeroAwake(heroInfo.heroIndex);
			// Uses the first entry whose Level equals the current awakening. Only the first two
			// newline-separated description lines are kept.
			for (int i = 0; i < resAwake.data.Length; i++)
			{
				if (resAwake.data[i].Level != heroInfo.awakening)
					continue;

				string[] addMsgs = resAwake.data[i].Descript.Split('\n');
				if (addMsgs.Length > 0)
				{
					strAddAbilityMsg[0] = addMsgs[0];
				}
				
				if (addMsgs.Length > 1)
				{
					strAddAbilityMsg[1] = addMsgs[1];
				}

				break;
			}
		}
	}
	void ShowAddAbility ()
	{
		for (int i = 0; i < strAddAbilityMsg.Length; ++i)
		{
			if (string.IsNullOrEmpty(strAddAbilityMsg[i]))
				continue;

			Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(strAddAbilityMsg[i], 0, 1.3f);
		}
	}


	void StartProduction ()
	{
		// Hides every reveal element so each run starts blank. Skip is shown only for evolution.
		LbHeroName.cachedGameObject.SetActive(false);
		HeroBirthGradeInfo.cachedGameObject.SetActive(false);
		BtConfirm.cachedGameObject.SetActive(false);
		BtSkip.cachedGameObject.SetActive(eGrowType == UIHeroMngState_Growup.EGrowType.Evolution);
		FxEvolution_Normal.SetActive(false);
		FxEvolution_Up.SetActive(false);
		FxAwaken.SetActive(false);
		AwakeHeroPos.SetActive(false);

		IEnumerator corStartProduction;
		if(eGrowType == UIHeroMngState_Growup.EGrowType.Evolution)
		{
			corStartProduction = CorProduction_Evolution();
		}
		else
		{
			corStartProduction = CorProduction_Awake();
		}

		StartCoroutine(corStartProduction);
	}
	/// <summary>
	/// Timeline: effect at 0 s, then model, name, grade and stars at 2.5 s, then Confirm, tooltips
	/// and music at 4.5 s.
	/// </summary>
	IEnumerator CorProduction_Evolution ()
	{
		Singleton<SoundManager>.instance.Active(null, SoundKeys.Sound_lobby_Heroevolution_Background_Effect, eSoundType.SoundsUI);
		
		if (EvolutionBirthGradeUp)
			FxEvolution_Up.SetActive(true);
		else
			FxEvolution_Normal.SetActive(true);

		yield return new WaitForSeconds(2.5f);

		Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMngGrowup(heroInfo.heroIndex);
		LbHeroName.cachedGameObject.SetActive(true);
		HeroBirthGradeInfo.cachedGameObject.SetActive(true);
		GoStarAni[heroInfo.grade-2].SetActive(true);

		yield return new WaitForSeconds(2.0f);

		BtConfirm.cachedGameObject.SetActive(true);
		BtSkip.cachedGameObject.SetActive(false);
		ShowAddAbility();

		Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1.0f);
	}
	IEnumerator CorProduction_Awake ()
	{
		Singleton<SoundManager>.instance.Active(null, SoundKeys.Sound_lobby_Heroawaken_Background_Effect, eSoundType.SoundsUI);


		// The pre-awakening model comes from the entry for awakening - 1. If no such entry exists,
		// it falls back to RealHeroIndex.
		ResHeroAwake resAwake = Singleton<ResourceManager>.instance.GetResHeroAwake(heroInfo.heroIndex);
		int iPreHeroIndex = resAwake.RealHeroIndex;
		for (int i = 0; i < resAwake.data.Length; i++)
		{
			if (resAwake.data[i].Level != heroInfo.awakening - 1)
				continue;

			iPreHeroIndex = resAwake.data[i].AwakeIndex;
			break;
		}
		AwakeHeroPos.SetActive(true);
		// Resets the scale before the shrink tween so the old model starts at full size.
		AwakeHeroPos.transform.localScale = Vector3.one;
		Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMngGrowup(iPreHeroIndex, AwakeHeroPos.transform, false);
		FxAwaken.SetActive(true);

		yield return new WaitForSeconds(1.5f);

		// Shrinks the old model to 0.6 over 2.5 s, the same length as the following wait.
		TweenScale.Begin(AwakeHeroPos, 2.5f, Vector3.one * 0.6f);

		yield return new WaitForSeconds(2.5f);

        // Swaps in the awakened model at 4.0 s and scales it back to full over 0.2 s. Confirm
        // appears at 6.0 s.
        Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMngGrowup(heroInfo.heroIndex, AwakeHeroPos.transform, true);
		TweenScale.Begin(AwakeHeroPos, 0.2f, Vector3.one);
		LbHeroName.cachedGameObject.SetActive(true);
		HeroBirthGradeInfo.cachedGameObject.SetActive(true);
		GoStarAni[heroInfo.grade-2].SetActive(true);

        yield return new WaitForSeconds(2.0f);

		BtConfirm.cachedGameObject.SetActive(true);
		BtSkip.cachedGameObject.SetActive(false);
		ShowAddAbility();

		Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1.0f);
	}
	/// <summary>
	/// Plays the evolution star sound; nothing in this class calls it.
	/// </summary>
	public void OnTwFinish_Star ()
	{
		Singleton<SoundManager>.instance.Active(null, SoundKeys.Sound_lobby_Heroevolution_Star_Effect, eSoundType.SoundsUI);
	}
}
