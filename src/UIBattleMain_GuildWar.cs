/*
 * Builds and refreshes the guild-war battle HUD. Init must run first, because it caches the
 * guild-war game controller that almost every other method reads. It then spawns icons for both
 * sides' units and five summon slots, creates the hidden result window, applies the stored speed
 * and auto-summon toggles, fills in both players' guild details, and starts a coroutine that keeps
 * the remaining time on screen. After that, Update redraws the summon mana gauge only when the
 * mana value changes. UpdateSummonUnits and SetGetStarCount are the public entry points for
 * refreshing the summon queue and the star display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIBattleMain_GuildWar : MonoBehaviour
{
	public GameObject RootGameObject;
	public Transform AnchorCenter; 

	public UILabel		LbBattleTime;
	public UISprite[]	SpStars;
	
	public UIGrid		MyUnitGrid;
	public UIGuildMark	MyGuildMark;
	public UILabel		LbMyGuildName;
	public UILabel		LbMyNickName;
	
	public UIGrid		EnemyUnitGrid;
	public UIGuildMark	EnemyGuildMark;
	public UILabel		LbEnemyGuildName;
	public UILabel		LbEnemyNickName;
	
	public GameObject	FxBattleSpeed;
	public UILabel		LbBattleSpeed;
	
	public GameObject	FxAutoSummon;
	public UILabel		LbAutoSummon;
	
	public UISprite		SpNextHero;
	public GameObject	GoManaRoot;
	public UILabel		LbManaValue;
	public UISprite		SpManaGuage;
	
	public UIGrid		SummonGrid;
	
	/// <summary>
	/// Objects that ClearBattleUI deactivates.
	/// </summary>
	public List<GameObject> ListResultDeActive;
	
	/// <summary>
	/// Assigned in Init. Update dereferences it every frame through UpdateSummonMana, so Init has
	/// to run before this component first updates.
	/// </summary>
	private GameController_GuildWar GCGuildWar; 
	/// <summary>
	/// Slot widgets in creation order; slot i shows MySummonReady[i].
	/// </summary>
	private List<UIGuildWarSummon> ListUnitSummon = new List<UIGuildWarSummon>();
	private UIResultWindow_GuildWar ResultWindow;
	/// <summary>
	/// Starts at -1 so the first comparison in UpdateSummonMana differs from any non-negative mana
	/// value and forces an initial draw.
	/// </summary>
	private int SummonMana = -1;
	
	public void Init()
	{
		// The "as" cast gives null when the current controller is not the guild-war one, and every
		// step below depends on it.
		GCGuildWar = GameController.gc as GameController_GuildWar;
		InitUnitSkill();
		// InitUnitSummon ends by calling UpdateSummonUnits, which reads GCGuildWar, so it must
		// follow the assignment above.
		InitUnitSummon();
		
		MakeResultWindows();
		InitAutoButton();
		InitTopInfo();
		StartCoroutine(CorRemainBattleTime());
	}
	
	public void OpenUI()
	{
		RootGameObject.SetActive(true);
	}
	
	public void CloseUI()
	{
		RootGameObject.SetActive(false);
	}
	
	private void InitTopInfo()
	{
		SetGetStarCount(0);
		//// 내 길드 정보
		MyGuildMark.SetData(Singleton<AccountInfo>.instance.guild.markPattern, 
							Singleton<AccountInfo>.instance.guild.markBG,
							Singleton<AccountInfo>.instance.guild.markOutline,
							Singleton<AccountInfo>.instance.guild.markColor);
		LbMyGuildName.text = Singleton<AccountInfo>.instance.guild.name;
		LbMyNickName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.account.Level, 
															Singleton<AccountInfo>.instance.account.Nickname);
		//// 대전 유저 정보
		EnemyGuildMark.SetData(Singleton<AccountInfo>.instance.EnemyParty.GuildMarkIndex,
									Singleton<AccountInfo>.instance.EnemyParty.GuildBgIndex,
									Singleton<AccountInfo>.instance.EnemyParty.GuildLineIndex,
									Singleton<AccountInfo>.instance.EnemyParty.GuildColorIndex);
									
		LbEnemyGuildName.text = Singleton<AccountInfo>.instance.EnemyParty.GuildName;
		LbEnemyNickName.text = Utility.Game.GetLvNameFormat(Singleton<AccountInfo>.instance.EnemyParty.iLevel, 
															Singleton<AccountInfo>.instance.EnemyParty.strUserName);
	}
	
	// 유닛꾸미기
	private void InitUnitSkill()
	{
		UnityEngine.Object go = Singleton<ResourceManager>.instance.GetBattleUnit();
		// Own unit i is named with a reversed slot number: unit 0 gets "_4", unit 4 gets "_0" and
		// unit 5 gets "_9". The table has ten entries, so MyUnit can hold at most ten units before
		// the lookup runs out of range.
		int[] PositionIndex = new int[]{4,3,2,1,0,9,8,7,6,5};
		
		for(int i = 0; i < GCGuildWar.MyUnit.Count; ++i)
		{
			Unit OneUnit = GCGuildWar.MyUnit[i];
			GameObject NewUnit = GameObject.Instantiate(go) as GameObject;
			NewUnit.name = string.Format("{0}_{1}", go.name, PositionIndex[i]);
			Transform VTrans = NewUnit.transform;
			// The parent is set first and the local transform is reset afterwards, so each icon
			// sits at the grid's origin and scale until the grid lays it out.
			VTrans.parent 	 = MyUnitGrid.transform;
			VTrans.localPosition = Vector3.zero;
			VTrans.localRotation = Quaternion.identity;
			VTrans.localScale	 = Vector3.one;
			
			UIBattleUnit NewBattleUnit = NewUnit.GetComponent<UIBattleUnit>();
			NewBattleUnit.SetData(OneUnit);
		}
		
		for(int i = 0; i < GCGuildWar.EnemyHeros.Count; ++i)
		{
			Unit OneUnit = GCGuildWar.EnemyHeros[i];
			// Enemy icons keep the clone's default name, unlike own units, which get a slot
			// suffix.
			GameObject NewUnit = GameObject.Instantiate(go) as GameObject;
			Transform VTrans = NewUnit.transform;
			VTrans.parent 	 = EnemyUnitGrid.transform;
			VTrans.localPosition = Vector3.zero;
			VTrans.localRotation = Quaternion.identity;
			VTrans.localScale	 = Vector3.one;
			
			UIBattleUnit NewBattleUnit = NewUnit.GetComponent<UIBattleUnit>();
			NewBattleUnit.SetData(OneUnit);
		}
		
		// Tells each UIGrid to lay out the children that were just added.
		MyUnitGrid.repositionNow = true;
		EnemyUnitGrid.repositionNow = true;
	}
	
	private void MakeResultWindows()
	{
		UnityEngine.Object go = Singleton<ResourceManager>.instance.GetBattleResultWindow_GuildWar();
		GameObject NewGO = GameObject.Instantiate(go) as GameObject;
		ResultWindow = NewGO.GetComponent<UIResultWindow_GuildWar>();
		Transform VTrans = ResultWindow.transform;
		VTrans.parent = AnchorCenter;
		VTrans.localPosition = Vector3.zero;
		VTrans.localRotation = Quaternion.identity;
		VTrans.localScale = Vector3.one;
		// The window starts hidden and is shown only through OpenResultWindow, which passes the
		// star and kill counts.
		ResultWindow.CloseUI();
	}
	
	public void OpenResultWindow(int iGetStarCount, int iKillCount)
	{
		ResultWindow.OpenUI(iGetStarCount, iKillCount);
	}

	private void InitAutoButton()
	{
		// Speed multiplier is gameFastSpeed when the saved battleSpeed flag is set, otherwise 1.
		GameController.currentGameSpeed = PlayerController.pc.battleSpeed ? GameController.gameFastSpeed : 1;

		// Time.timeScale is written only when there is no camera mover or it is not focusing on an
		// ultimate skill; otherwise only currentGameSpeed is stored.
		if (GameController.gc.cameraMover == null || GameController.gc.cameraMover.isUltimateSkillFocusing == false)
		{
			Time.timeScale = GameController.currentGameSpeed;
		}
		
		FxBattleSpeed.SetActive( PlayerController.pc.battleSpeed );
		// Yellow gradient marks the toggle as on, grey as off; the same convention applies to
		// auto-summon.
		LbBattleSpeed.gradientBottom = PlayerController.pc.battleSpeed ? Color.yellow : Color.grey;
		
		FxAutoSummon.SetActive( PlayerController.pc.GuildWarAutoSummon );
		LbAutoSummon.gradientBottom = PlayerController.pc.GuildWarAutoSummon ? Color.yellow : Color.grey;
	}
	
	public void OnClickBattleSpeed()
	{
		// Flips the stored flag and then repeats the same speed, effect and timeScale logic that
		// InitAutoButton applies at start.
		PlayerController.pc.battleSpeed = !PlayerController.pc.battleSpeed;
		GameController.currentGameSpeed = PlayerController.pc.battleSpeed ? GameController.gameFastSpeed : 1;

		FxBattleSpeed.SetActive( PlayerController.pc.battleSpeed );
		LbBattleSpeed.gradientBottom = PlayerController.pc.battleSpeed ? Color.yellow : Color.grey;

		if (GameController.gc.cameraMover == null || GameController.gc.cameraMover.isUltimateSkillFocusing == false)
		{
			Time.timeScale = GameController.currentGameSpeed;
		}
	}
	
	public void OnClickAutoSummon()
	{
		PlayerController.pc.GuildWarAutoSummon = !PlayerController.pc.GuildWarAutoSummon;
		
		FxAutoSummon.SetActive( PlayerController.pc.GuildWarAutoSummon );
		LbAutoSummon.gradientBottom = PlayerController.pc.GuildWarAutoSummon ? Color.yellow : Color.grey;
		
		// The explanatory tooltip appears only when auto-summon is switched on, not when it is
		// switched off.
		if(PlayerController.pc.GuildWarAutoSummon){
			Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Localization.Get(LocKeys.GuildWarAutoSummonDesc), 0, 1.3f, false );
		}
	}

	public void OnClickPause()
	{
		Popup_PauseWindow.instance.OpenWindow(null);
	}
	
	private System.Collections.IEnumerator CorRemainBattleTime()
	{		
		// Loops for the life of the coroutine, refreshing the label on each wait tick.
		while(true)
		{
			// The cast truncates, so 12.9 seconds remaining shows as "12".
			int iTime = (int)GCGuildWar.fReaminBattleTime;
			LbBattleTime.text = iTime.ToString();
			yield return Utility.Game.WaitSeconds_0_2;
		}
	}
	
	public void ClearBattleUI()
	{
		for(int i = 0; i < ListResultDeActive.Count; ++i)
		{
			ListResultDeActive[i].SetActive(false);
		}
	}
	
	
	////////////////////////////////////////////////////////////////////////// 소환
	private void InitUnitSummon()
	{
		UnityEngine.Object go = Singleton<ResourceManager>.instance.GetGuildWarSummon();
		// Exactly five summon slots are created, named with suffixes 4 down to 0.
		int[] PositionIndex = new int[]{ 4,3,2,1,0 };
		
		for(int i = 0; i < PositionIndex.Length; ++i)
		{
			GameObject NewUnit = GameObject.Instantiate(go) as GameObject;
			NewUnit.name = string.Format("{0}_{1}", go.name, PositionIndex[i]);
			Transform VTrans = NewUnit.transform;
			VTrans.parent 	 = SummonGrid.transform;
			VTrans.localPosition = Vector3.zero;
			VTrans.localRotation = Quaternion.identity;
			VTrans.localScale	 = Vector3.one;
			
			UIGuildWarSummon NewBattleUnit = NewUnit.GetComponent<UIGuildWarSummon>();
			
			ListUnitSummon.Add(NewBattleUnit);
		}
		
		// Fills the new slots from the current queue straight away.
		UpdateSummonUnits();
	}
	
	public void UpdateSummonUnits()
	{
		UpdateNextSummonUnit();
		// An empty queue hides the mana display and leaves the slot widgets as they were.
		if(GCGuildWar.MySummonReady.Count <= 0){
			if(GoManaRoot.activeSelf)
				GoManaRoot.SetActive(false);
			
			return;
		}

		// Slots past the end of the queue are cleared with null. For example, with 3 units ready,
		// slots 0–2 show units and slots 3–4 get SetData(null).
		for(int i = 0; i < ListUnitSummon.Count; ++i)
		{
			if(i >= GCGuildWar.MySummonReady.Count){
				ListUnitSummon[i].SetData(null);
			}else{
				ListUnitSummon[i].SetData(GCGuildWar.MySummonReady[i]);
			}
		}
	}
	
	public void UpdateNextSummonUnit()
	{
		// The preview shows the first queued unit that has no slot. With 5 slots and 7 ready units
		// it shows MySummonReady[5]; with 5 or fewer ready units it is hidden.
		if(GCGuildWar.MySummonReady.Count > ListUnitSummon.Count)
		{
			Unit ShowUnit = GCGuildWar.MySummonReady[ListUnitSummon.Count]; // 넥스트가 실제로 불러야할 인덱스. (GCGuildWar.iReadyUnitIndex가 아님)
			SpNextHero.spriteName = ShowUnit.res_Creature.IconName;
			if(!SpNextHero.cachedGameObject.activeSelf)
				SpNextHero.cachedGameObject.SetActive(true);
		}else if(SpNextHero.cachedGameObject.activeSelf)
			SpNextHero.cachedGameObject.SetActive(false);
	}
	
	void Update()
	{
		UpdateSummonMana();
	}
	
	private void UpdateSummonMana()
	{
		// Skips the gauge while the queue is empty, which matches UpdateSummonUnits hiding the
		// mana root.
		if(GCGuildWar.MySummonReady.Count <= 0)
			return;
		
		int iValue = GCGuildWar.MySummonMana;
		if(SummonMana == iValue)
			return;
		
		SummonMana = iValue;
		LbManaValue.text = Utility.Game.GetCurSlashMaxFormat(SummonMana, GCGuildWar.iMaxSummonMana);
		// Tweens the fill over 1 second to current/max; for example, 30 of 100 mana tweens to 0.3.
		TweenFillAmount.Begin(SpManaGuage, 1, ((float)SummonMana / (float)GCGuildWar.iMaxSummonMana));
	}
	
	public void SetGetStarCount(int iCount)
	{
		// The first iCount star sprites are shown and the rest hidden. With iCount 2 and three
		// sprites, stars 0 and 1 are on.
		for(int i = 0; i < SpStars.Length; ++i)
		{
			bool bActive = i < iCount;
			if( SpStars[i].cachedGameObject.activeSelf != bActive ){
				SpStars[i].cachedGameObject.SetActive( bActive );
			}
		}
		
		// The kill-count tooltip appears only for 1 or 2 stars, with total = iGetStarDieCount ×
		// stars. For example, 10 × 2 shows 20; 0 stars or 3 or more show none.
		if( iCount > 0 && iCount < 3 ){
			int TotalCount = GCGuildWar.iGetStarDieCount * iCount;
			Singleton_AssetUI<Popup_TooltipCenter>.instance.ShowTooltip(Utility.Game.AppendForamtString(Localization.Get(LocKeys.GuildWarKillCount), TotalCount), 0, 1.3f, true);
		}
	}
}
