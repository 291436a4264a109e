/*
 * Shows one awakening stage of a hero as a collapsible row inside a scrolled table. SetData
 * resolves the stage's creature and hides the row when there is none. It then fills the icon,
 * title and name, and disables the row unless it is the hero's next stage. Finally it fills the
 * material list: low, medium and high awakening stones, gold and a required hero grade, each
 * coloured by whether the requirement is met. Clicking an active row toggles the expanded panel,
 * resizes the background, repositions the table and springs the scroll view so the row stays
 * visible. The awaken button sends a network request, or during the tutorial awakens at once, and
 * reports success through callbackAwaken.
 */
using UnityEngine;

public class UIHeroAwakeItem : MonoBehaviour
{
	/// <summary>
	/// NGUI colour prefixes. Every requirement line starts in DefaultColor, and EnoughColor is
	/// appended after the label only when the requirement is met, so it recolours just the count
	/// text.
	/// </summary>
	static readonly string DefaultColor = "[FF9400FF]";
	static readonly string EnoughColor = "[FFDE00FF]";

	[HideInInspector] public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	[HideInInspector] public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	
	Transform	mTrans;
	protected GameObject mGo;

	public UISprite SpBackGround;

	// 영웅 아이콘
	public UISprite SpHeroIcon;
	public UISprite	SpGrade;

	// 제목
	public UILabel	LbTitle;
	public UILabel	LbHeroName;

	// 완료 아이콘
	public GameObject	Complete;
	public GameObject	Disable;
	public GameObject	RedDot;

	public UISprite	SpExpand;
	public UILabel	LbAwakenDesc;
	public UIGrid	MaterialGrid;
	public UISprite	SpLowStone;
	public UISprite	SpLowEnough;
	public UISprite	SpMediumStone;
	public UISprite	SpMediumEnough;
	public UISprite	SpHighStone;
	public UISprite	SpHighEnough;

	public GameObject	GoldPrice;
	public UISprite		SpGoldEnough;

	public UILabel	LbLowStoneCount;
	public UILabel	LbMediumStoneCount;
	public UILabel	LbHighStoneCount;
	public UILabel	LbGoldCount;
	
	public UILabel	LbGradeDesc;
	public UIButton	BtDoAwaken;

	// 유닛 전체
	HeroInfo					hInfo;
	/// <summary>
	/// Stage data kept from the last SetData. UpdateAwakenInfo, the awaken button and the preview
	/// all read it.
	/// </summary>
	ResHeroAwake.SData			AwakeData;

	[HideInInspector]
	public ResultDelegate callbackAwaken;
	[HideInInspector] public UIHeroMngMain	HeroMain;

	/// <summary>
	/// The scroll view and table that own this row. SetData stores them, and OnClick needs them to
	/// re-lay out and scroll.
	/// </summary>
	UIScrollView	ScrollParent;
	UITable			TableParent;

	public void SetData(
		ResHeroAwake.SData InAwakeData, 
		HeroInfo InInfo, 
		bool bComplete, 
		bool bAwaken,
		UIScrollView Scroll,
		UITable Table)
	{
		AwakeData = InAwakeData;
		ScrollParent = Scroll;
		TableParent = Table;

		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(AwakeData.AwakeIndex);
		if (resCreature == null)
		{
			cachedGameObject.SetActive(false);
			return;
		}

		if (cachedGameObject.activeSelf == false)
			cachedGameObject.SetActive(true);

		hInfo = InInfo;
		SpHeroIcon.spriteName = resCreature.IconName;
		SpGrade.spriteName = Utility.Game.GetHeroSlotOfSprite(resCreature.Constellation);

		// The title is formatted with the stage level in the shared builder, which is emptied
		// before and after use.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_AwakeGrade), AwakeData.Level);

		LbTitle.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		LbHeroName.text = resCreature.Name;

		// 각성 절차에 있는가?
		Disable.SetActive( hInfo.awakening + 1 != AwakeData.Level );

		// Complete is toggled only when its state changes.
		if (Complete.activeSelf != bComplete)
			Complete.SetActive( bComplete );

		// The red dot is on only for the hero's next stage when that stage is not complete and
		// bAwaken is true. The next stage is the one whose Level equals awakening + 1, e.g. Level
		// 3 for a hero at awakening 2. Outside the tutorial the awaken button follows the red dot;
		// during the tutorial it stays enabled.
		RedDot.SetActive( !Disable.activeSelf && !Complete.activeSelf && bAwaken );
		BtDoAwaken.isEnabled = TutorialManager.isTutorial ? true : RedDot.activeSelf;

		UpdateAwakenInfo(AwakeData);

		// Every SetData collapses the row to its 110-unit height. OnClick switches between this
		// height and 442.
		SpExpand.cachedGameObject.SetActive( false );
		SpBackGround.height = 110;
	}

	// 상세 절차(Expand)에서 사용되는 각성 정보를 갱신
	// 절차간 데이터만 다르므로 값만 갱신.
	void UpdateAwakenInfo(ResHeroAwake.SData AwakeData)
	{
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(AwakeData.AwakeIndex);

		LbHeroName.text = resCreature.Name;
		LbAwakenDesc.text = AwakeData.Descript;

		string constellationName = Utility.Game.GetConstellationName(resCreature.Constellation);

		#region 하위 각성석
		// Each material section is shown only when the stage needs a positive amount. A hidden
		// section keeps whatever its labels last held.
		SpLowStone.cachedGameObject.SetActive( AwakeData.LowStone > 0 );

		if ( SpLowStone.cachedGameObject.activeSelf )
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append( DefaultColor );
			Utility.Game.sharedSB.Append( Localization.Get(LocKeys.GradeLow) );
			Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
			Utility.Game.sharedSB.Append( constellationName );

			Utility.Game.sharedSB.Append( Localization.Get(LocKeys.Stone) );
			Utility.Game.sharedSB.Append( "\n" );

			// During the tutorial the owned count equals the requirement, so the section always
			// reads as enough. Otherwise the account's stones of this constellation at tier 1 are
			// read; the medium and high sections use tiers 2 and 3.
			int Count;

			if (TutorialManager.isTutorial)
				Count = AwakeData.LowStone;
			else
				Count = Singleton<AccountInfo>.instance.GetAwakenStone(resCreature.Constellation, 1);

			// Example: owning 3 against a requirement of 5 leaves the count in DefaultColor and
			// hides SpLowEnough. Owning 5 or more appends EnoughColor and shows it.
			if (Count >= AwakeData.LowStone)
				Utility.Game.sharedSB.Append( EnoughColor );

			Utility.Game.sharedSB.Append( Utility.Game.GetCurSlashMaxFormat(Count, AwakeData.LowStone) );
			LbLowStoneCount.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			SpLowStone.spriteName = Utility.Game.GetAwakenStoneOfSprite( resCreature.Constellation, 1 );
			SpLowEnough.cachedGameObject.SetActive( Count >= AwakeData.LowStone );
		}
		#endregion
		
		#region 중급 각성석
		SpMediumStone.cachedGameObject.SetActive( AwakeData.MediumStone > 0 );

		if ( SpMediumStone.cachedGameObject.activeSelf )
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append( DefaultColor );
			Utility.Game.sharedSB.Append( Localization.Get(LocKeys.GradeMedium) );			
			Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
			Utility.Game.sharedSB.Append( constellationName );

			Utility.Game.sharedSB.Append( Localization.Get(LocKeys.Stone) );
			Utility.Game.sharedSB.Append( "\n" );

			int Count;

			if (TutorialManager.isTutorial)
				Count = AwakeData.MediumStone;
			else
				Count = Singleton<AccountInfo>.instance.GetAwakenStone(resCreature.Constellation, 2);

			if (Count >= AwakeData.MediumStone)
				Utility.Game.sharedSB.Append( EnoughColor );

			Utility.Game.sharedSB.Append( Utility.Game.GetCurSlashMaxFormat(Count, AwakeData.MediumStone) );
			LbMediumStoneCount.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			SpMediumStone.spriteName = Utility.Game.GetAwakenStoneOfSprite( resCreature.Constellation, 2 );
			SpMediumEnough.cachedGameObject.SetActive( Count >= AwakeData.MediumStone );
		}
		#endregion

		#region 상급 각성석
		SpHighStone.cachedGameObject.SetActive( AwakeData.HighStone > 0 );

		if ( SpHighStone.cachedGameObject.activeSelf )
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append( DefaultColor );
			Utility.Game.sharedSB.Append( Localization.Get(LocKeys.GradeHigh) );
			Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
			Utility.Game.sharedSB.Append( constellationName );

			Utility.Game.sharedSB.Append( Localization.Get(LocKeys.Stone) );
			Utility.Game.sharedSB.Append( "\n" );

			int Count;

			if (TutorialManager.isTutorial)
				Count = AwakeData.HighStone;
			else
				Count = Singleton<AccountInfo>.instance.GetAwakenStone(resCreature.Constellation, 3);

			if (Count >= AwakeData.HighStone)
				Utility.Game.sharedSB.Append( EnoughColor );

			Utility.Game.sharedSB.Append( Utility.Game.GetCurSlashMaxFormat(Count, AwakeData.HighStone) );
			LbHighStoneCount.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			SpHighStone.spriteName = Utility.Game.GetAwakenStoneOfSprite( resCreature.Constellation, 3 );
			SpHighEnough.cachedGameObject.SetActive( Count >= AwakeData.HighStone );
		}
		#endregion

		#region 골드		
		// Gold compares the account's current gold with the stage price, following the stone
		// pattern but without an icon change.
		GoldPrice.SetActive( AwakeData.Gold > 0 );

		if ( GoldPrice.activeSelf )
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append( DefaultColor );
			Utility.Game.sharedSB.Append( Localization.Get(LocKeys.Gold) );
			Utility.Game.sharedSB.Append( "\n" );

			int Count;

			if (TutorialManager.isTutorial)
				Count = AwakeData.Gold;
			else
				Count = Singleton<AccountInfo>.instance.account.Gold;

			if (Count >= AwakeData.Gold)
				Utility.Game.sharedSB.Append( EnoughColor );

			Utility.Game.sharedSB.Append( Utility.Game.GetCurSlashMaxFormat(Count, AwakeData.Gold) );
			LbGoldCount.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			SpGoldEnough.cachedGameObject.SetActive( Count >= AwakeData.Gold );
		}
		#endregion

		#region 등급
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append( DefaultColor );

		// The required hero grade is twice the stage Level, e.g. Level 3 needs grade 6. The
		// tutorial sets heroGrade to exactly that value, so the line reads as met. Unlike the
		// costs, this line is always shown.
		int heroGrade;
		if (TutorialManager.isTutorial)
			heroGrade = AwakeData.Level * 2;
		else
			heroGrade = hInfo.grade;

		if (heroGrade >= (AwakeData.Level * 2))
			Utility.Game.sharedSB.Append( EnoughColor );

		Utility.Game.sharedSB.AppendFormat( Localization.Get(LocKeys.HeroAwakeCon_Grade), (AwakeData.Level * 2) );
		LbGradeDesc.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		#endregion

		// Asks the grid to re-lay out its children, since sections may have been shown or hidden
		// above.
		MaterialGrid.repositionNow = true;
	}
	
	void OnClick()
	{
		// 이미 각성 완료(Complete) 되었거나,
		// 다음 각성 절차가 아닌 경우,
		// 상세정보를 보지 않는다.
		if ( Complete.activeSelf || Disable.activeSelf )
			return;

		// Toggles the expanded panel and sets the background to 442 units when open or 110 when
		// closed. It then repositions the parent table so the rows below move.
		SpExpand.cachedGameObject.SetActive( !SpExpand.cachedGameObject.activeSelf );
		SpBackGround.height = SpExpand.cachedGameObject.activeSelf ? 442 : 110;
		TableParent.Reposition();

		// 절차간 UI LayOut이 틀려지므로 상단이나 하단, 좌측을 넘어갈 경우
		// 자동으로 보정해준다.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( ScrollParent.transform, cachedTransform );
		
		// The row's bounds are computed in the scroll view's space. The panel's final clip region
		// gives the visible band as centre y plus or minus half of w; top holds the lower y edge
		// and bottom the upper one. Each edge is pulled 4 units inward.
		float top = ScrollParent.panel.finalClipRegion.y - ScrollParent.panel.finalClipRegion.w * 0.5f;
		float bottom = ScrollParent.panel.finalClipRegion.y + ScrollParent.panel.finalClipRegion.w * 0.5f;
		
		top += 4f;
		bottom -= 4f;
		
		// vPos collects the needed shift. It moves up by the gap when the row's min y falls below
		// top, and down by the excess when its max y passes bottom. Example: min y 20 units below
		// top gives +20.
		Vector3 vPos = Vector3.zero;
		
		// 상단을 넘어갈 경우
		if ( bounds.min.y < top )
			vPos.y += top - bounds.min.y;
		
		// 하단을 넘어갈 경우
		if ( bounds.max.y > bottom )
			vPos.y -= bounds.max.y - bottom;
		
		// 넘어간 경우...
		if ( vPos.sqrMagnitude > 0.1f )
		{
			// A shift whose squared length exceeds 0.1 springs the scroll view to its position
			// plus the shift, rounded to whole units. Begin uses strength 13, which is then
			// replaced by 8.
			Vector3 vPos2 = ScrollParent.transform.localPosition + vPos;
			vPos2.x = Mathf.Round( vPos2.x );
			vPos2.y = Mathf.Round( vPos2.y );
			
			SpringPanel sp = SpringPanel.Begin( ScrollParent.panel.gameObject, vPos2, 13f );
			sp.strength = 8f;
		}
		else
		{
			// With no noticeable overflow, the scroll view is only released through Press(false).
			ScrollParent.Press(false);
		}
	}

	/// <summary>
	/// During the tutorial no request is sent: hInfo.index is set to the stage's creature and
	/// success is reported at once. Otherwise the awaken packet goes out with the hero's uid, and
	/// NetAwakenCallback handles the reply.
	/// </summary>
	public void OnClickDoAwaken()
	{
		if (TutorialManager.isTutorial)
		{
			hInfo.index = AwakeData.AwakeIndex;
			Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_hero_nirvana, eSoundType.SoundsUI);			
			callbackAwaken(true);
			return;
		}

		NetWork_HeroAwaken pakcet = (NetWork_HeroAwaken)Singleton<NetWorkObject>.instance.GetPacket(
			PacketCode.COMM_PROTOCOL_HERO_AWAKEN,
			NetAwakenCallback);
		
		pakcet.Send(hInfo.uid);
	}

	/// <summary>
	/// Only ErrorCode.none plays the awakening sound and calls callbackAwaken. Any other code
	/// produces no callback.
	/// </summary>
	void NetAwakenCallback(ErrorCode Code)
	{
		if (Code == ErrorCode.none)
		{
			Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_lobby_hero_nirvana, eSoundType.SoundsUI);
			callbackAwaken(true);
		}
	}

	/// <summary>
	/// Shows the awakened creature's model and name in the hero screen, keeping the hero's current
	/// grade and DeathKnightLevel.
	/// </summary>
	public void OnClick_Preview()
	{
		Singleton_AssetUI<ModelViewController>.instance.AttachModel_HeroMng(AwakeData.AwakeIndex);
		HeroMain.SetHeroNameInfo( AwakeData.AwakeIndex, hInfo.grade, hInfo.DeathKnightLevel );
	}
}
