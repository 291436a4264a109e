/*
 * Runs the summon screen: a wrapping scroll list of summon entries, a detail panel for the chosen
 * entry with its price, a confirmation box, a server request, and a summon effect. Awake pools
 * eight list items and finds the lowest summon-point cost. OpenUI sets the background and NPC,
 * then a soul-stone sync calls UpdateShowSpeelbook, which rebuilds the hero and book lists and
 * restores a selection. In the list, slot 0 is the summon-point entry, then soul-stone heroes,
 * then books. Each successful server reply records summonType, so after the effect ends,
 * CloseSummonFX brings back the same kind of selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISummon : MonoBehaviour, IManagerUI
{
	// Cached objects
	private GameObject cachedGameObject;

	// Static constants
	public const int SoulStoneSummon = 90003;

	/// <summary>
	/// Number of heroes in a multi summon. The inventory check, the book-count check, the message
	/// and the packet all use it.
	/// </summary>
	private const int ManySummonCount = 10;
	/// <summary>
	/// Size of the pooled list-item set. UIWrapContent recycles these items for however many
	/// entries exist.
	/// </summary>
	private const int WrapItemMax = 8;

	// Instance values
	[HideInInspector]
	public ResSpellsBook SelectedBook = null;
	/// <summary>
	/// Creature index of the selected soul-stone hero. 0 means no hero, and PopupSummonStone sends
	/// nothing while it is 0.
	/// </summary>
	private int SelectedStonHero = 0;
	/// <summary>
	/// Kind of the last successful summon. UpdateShowSpeelbook reads it to choose which selection
	/// to restore.
	/// </summary>
	private eSummonType summonType;

	/// <summary>
	/// Lowest summonPoint in SummonPointData, shown as the target in the point label. It stays
	/// int.MaxValue if the data is empty.
	/// </summary>
	private int MinSummonPoint = int.MaxValue;

	/// <summary>
	/// 선택된 소환의 책에 따른 스크로의 정보
	/// </summary>
	private List<ResSpellsBook> spellsBooks = new List<ResSpellsBook>();

	/// <summary>
	/// 소울스톤 소환 가능한 영웅 리스트
	/// </summary>
	private List<int> CanSummonStoneHeros = new List<int>();

	/// <summary>
	/// 소환의 책 선택을 위한 데이타 리스트
	/// </summary>
	private List<UISpellBook> ListSpellBooks = new List<UISpellBook>();

	private NpcController NpcModel;

	// Prefabs
	public static readonly string NPC_Mesh = "NPC/NPC_Summons_Mocachu_A1_Mesh";
	public static readonly string NPC_Mtrl = "NPC/NPC_Summons_Mocachu_A1_Mtrl";

	public static readonly string UISpellBook = "UISpellBook";
	public static readonly string UISoulStoneHero = "UISoulStoneHero";
	
	// Public Ui objects
	public UIScrollView BookScrollView;
	public UIWrapContent WrapContent;

	public UISprite SpBookIcon;
	public UILabel LbBookName;
	public UILabel LbBookDesc;
	public UILabel LbBookTime;

	public GameObject SummonBookButtons;
	public UISprite SpConsumeType_Once;
	public UISprite SpConsumeType_Many;
	public GlobalBuffMark Buff_Summon;
	public GlobalBuffMark Buff_SummonMany;
	public GameObject BtSummonMany;

	public GameObject SummonStoneButtons;
	public GlobalBuffMark Buff_StoneSummon;
	public UIButton BtSummonStone;

		public GameObject SummonWindows;
		public UISoulStoneWindows SoulStoneHeros;
		public GameObject GoSummonPointItem;
		public Transform TrWrap_NoSummonPointBtn;
		
		public FX_UISummon EffectSummon;
		
		[SerializeField] private Transform TrSummonPoint;
		[SerializeField] private UILabel LbSummonPoint;
		[SerializeField] private GameObject BtSummonPoint;
	
	//-----------------------------------
	public bool isCanSummonOnceMore
	{
		// False only after a summon-point summon.
		get { return ( summonType != eSummonType.SummonPoint ); }

	}

#region For MonoBehaviour
	void Awake()
	{
		// Setup Instance Value
		SelectedBook = null;
		summonType = eSummonType.Spellsbook;

		// Setup cached values
		cachedGameObject = gameObject;

		// List items get their content through OnInitializeBookList whenever the wrap content
		// assigns them an index.
		WrapContent.onInitializeItem = OnInitializeBookList;

		InitUIBooksData();
		
		// Linear minimum search, for example costs 100, 50 and 200 give 50.
		for ( int i = 0; i < Singleton<ResourceManager>.instance.SummonPointData.Length; i++ )
		{
			if ( MinSummonPoint > Singleton<ResourceManager>.instance.SummonPointData[i].summonPoint )
			{
				MinSummonPoint = Singleton<ResourceManager>.instance.SummonPointData[i].summonPoint;
			}
		}
	}
	
	private void OnEnable()
	{
		// While enabled, closing the shop rebuilds the list so purchased books appear. OnDisable
		// removes the handler again.
		Popup_Shop.callbackClosed += UpdateShowSpeelbook;
	}

	private void OnDisable()
	{
		Popup_Shop.callbackClosed -= UpdateShowSpeelbook;
	}
	
	
#endregion ~For MonoBehaviour

#region For IManagerUI
	public void OpenUI()
	{
		cachedGameObject.SetActive( true );

		// Detail labels are blanked so no earlier selection shows before the sync callback picks a
		// new one.
		SpBookIcon.spriteName = string.Empty;
		LbBookName.text = string.Empty;
		LbBookDesc.text = string.Empty;
		LbBookTime.text = string.Empty;

		OpenSummonWindow();
		SoulStoneHeros.CloseUI();

		EffectSummon.SummonInit();
		
		IW2_BloomOptimized.TurnOn();
	}
	
	public void CloseUI( bool bDontDestroy )
	{
		// Teardown resets the selection so the next UpdateShowSpeelbook finds SelectedBook null
		// and selects the first book. The effect object is destroyed immediately unless
		// bDontDestroy is true.
		Singleton_AssetUI<ModelViewController>.instance.CloseBackground();
		Singleton_AssetUI<ModelViewController>.instance.CloseModelView();

		SelectedBook = null;
		spellsBooks.Clear();
		SoulStoneHeros.CloseUI();
		SelectedStonHero = 0;

		cachedGameObject.SetActive( false );

		if ( bDontDestroy == false )
		{
			DestroyImmediate( EffectSummon.gameObject );
		}

		MainLobbyController.mc.TopInfo.cachedGameObject.SetActive( true );
		
		IW2_BloomOptimized.TurnOff();
	}
#endregion ~For IManagerUI
	
	#region For Monobehavior
		private void OnDestroy()
		{
		}
	#endregion ~For Monobehavior

#region For Summon
	/// <summary>
	/// 소환 연출이 종료되면 소환 상점을 보여준다.
	/// </summary>
	public void CloseSummonFX()
	{
		// Server summon results are dropped here after the effect. Reopening the window triggers
		// the sync, which rebuilds the list from the updated counts.
		if( NetDataManager.SummonHeros != null )
		{
			NetDataManager.SummonHeros.Clear();
			NetDataManager.SummonHeros = null;
		}

		OpenSummonWindow();
		ResetBookData( true );
	}

	/// <summary>
	/// 소환의 책에서 소환
	/// </summary>
	private void OpenSummonWindow()
	{
		Singleton_AssetUI<ModelViewController>.instance.SetBG( ModelViewController.eBGKind.Summon );

		NpcModel = Singleton_AssetUI<ModelViewController>.instance.AttachModel_SummonNPC( NPC_Mesh, NPC_Mtrl );

		SummonWindows.SetActive( true );

		// 데이타가 업데이트 된 상태에서 UI 업데이트를 하기 위해
		Singleton<AccountInfo>.instance.CheckSoulStoneSync( UpdateShowSpeelbook );

		// The sync callback finishes the list and the selection, and the NPC entry animation
		// starts right after the request.
		NpcModel.PlayBehaviour( NpcController.eBehaviourState.Enter );
	}

	/// <summary>
	/// 소울스톤 선물에 맞는 정보를 UI에 표시함
	/// </summary>
	/// <param name="i"></param>
	private void SelectSoulStone( int i )
	{
		// Reselecting the same hero does nothing. A new hero selects the soul-stone book and fills
		// the panel from the creature data.
		if( SelectedStonHero == i )
		{
			return;
		}

		SelectedStonHero = i;
		SelectedBook = Singleton<ResourceManager>.instance.GetResSpellsBook( SoulStoneSummon );

		ResCreature stoneHero = Singleton<ResourceManager>.instance.GetResCreature( i );
		//1. 소환의 책 스프라이트 아이콘
		Utility.Game.sharedSB.Length = 0;
		// The sprite name is the two atlas names followed by the hero's icon name, joined with
		// nothing between them.
		Utility.Game.sharedSB.AppendFormat( AtlasNames.Atlas01 );
		Utility.Game.sharedSB.AppendFormat( AtlasNames.Unit_Atlas );
		Utility.Game.sharedSB.AppendFormat( stoneHero.IconName );

		SpBookIcon.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		//2. 소환의 책 스프라이트 이름
		LbBookName.text = stoneHero.Name;
		Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.HeroSummonDesc ), stoneHero.Name );

		//3. 소환의 책 스프라이트 내용
		LbBookDesc.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		LbBookTime.text = string.Empty;

		SoulStoneHeros.CloseUI();

		// 버튼 보이기
		SummonBookButtons.SetActive( false );
		SummonStoneButtons.SetActive( true );
		BtSummonStone.isEnabled = true;

		if (BtSummonPoint.activeSelf) BtSummonPoint.SetActive(false);

		//3. 버튼의 각종 정보
		ResSoulStone resSS = Singleton<ResourceManager>.instance.GetResSoulStone( stoneHero.Grade );
		// Price comes from the soul-stone data for the hero's grade. The gold discount buff
		// applies only when the soul-stone book is paid in gold.
		int Price = resSS.Cost;

		if ( SelectedBook.ConsumeType == eConsumeType.Gold )
		{
			Buff_StoneSummon.SetOriginalValue( ResGlobalBuff.eClass.Summongold_Dec, Price, 1 );
		}
		else
		{
			Buff_StoneSummon.SetOriginalValue( ResGlobalBuff.eClass.None, Price, 1 );
		}
	}

	/// <summary>
	/// 소환의 책 목록에서 하나를 선택했을 때
	/// </summary>
	/// <param name="spellBook"></param>
	private void SelectBookCallback( ResSpellsBook spellBook )
	{
		SelectedBook = spellBook;
		SelectedStonHero = 0;

		UpdateSpellBookDisplay(SelectedBook);
	}

	/// <summary>
	/// 소환의 책의 UI 업데이트
	/// </summary>
	private void UpdateSpellBookDisplay( ResSpellsBook spellBook )
	{
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem( spellBook.ItemIndex );

		// If the item is missing, the panel keeps whatever it showed before.
		if( resItem == null )
		{
			return;
		}

		//1. 소환의 책 스프라이트 아이콘
		SpBookIcon.spriteName = resItem.IconName;
		//2. 소환의 책 스프라이트 이름
		LbBookName.text = resItem.Name;
		//3. 소환의 책 스프라이트 내용
		LbBookDesc.text = spellBook.Desc;

		//3. 소환의 책 스프라이트 기간
		DateTime dtStart = spellBook.GetStartDateTime();
		DateTime dtEnd = spellBook.GetEndDateTime();

		// A period is shown only when the start is later than DBTimeMinValue, that is, when the
		// book has a start time.
		if( dtStart > Utility.Game.DBTimeMinValue )
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat( "({0} ~ {1})", dtStart.ToString( "yyyy-MM-dd HH:mm" ), dtEnd.ToString( "yyyy-MM-dd HH:mm" ) );
			LbBookTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			LbBookTime.text = string.Empty;
		}

		BtSummonPoint.SetActive(false);

		//3. 소환의 책 버튼 활성화
		if( resItem.Index != SoulStoneSummon )
		{
			//소울 스톤의 소환이 아닐 경우
			if( resItem.Type == ResItem.eType.Specialspells )
			{
				// Specialspells books use the stone buttons, which are enabled only when the owned
				// count reaches NeedCount. For example, 3 owned with 5 needed gives a disabled
				// button.
				SummonStoneButtons.SetActive( true );
				SummonBookButtons.SetActive( false );
				BtSummonStone.isEnabled = ( spellBook.HasCount >= spellBook.NeedCount );

				Buff_StoneSummon.SetOriginalValue( ResGlobalBuff.eClass.Summongold_Dec, spellBook.Price, 1 );
			}
			else
			{
				SummonBookButtons.SetActive( true );
				SummonStoneButtons.SetActive( false );

				SpConsumeType_Once.spriteName = Utility.Game.GetConsumeTypeOfSprite( spellBook.ConsumeType );
				SpConsumeType_Many.spriteName = SpConsumeType_Once.spriteName;

				switch( spellBook.ConsumeType )
				{
					case eConsumeType.Gold:
						Buff_Summon.SetOriginalValue( ResGlobalBuff.eClass.Summongold_Dec, spellBook.Price, 1 );

						BtSummonMany.SetActive( true );
						// Ten summons cost one Price plus nine Price_OnceMore. For example, Price
						// 300 and Price_OnceMore 270 give 300 + 2430 = 2730.
						int price = spellBook.Price + spellBook.Price_OnceMore * 9;
						Buff_SummonMany.SetOriginalValue( ResGlobalBuff.eClass.Summongold_Dec, price, 1 );

						break;

					case eConsumeType.Heart:
						Buff_Summon.SetOriginalValue( ResGlobalBuff.eClass.None, spellBook.Price, 1 );
						// Books paid in hearts offer only the single summon.
						BtSummonMany.SetActive( false );

						break;

					default:
						Buff_Summon.SetOriginalValue( ResGlobalBuff.eClass.None, spellBook.Price, 1 );

						BtSummonMany.SetActive( true );
						int prices = spellBook.Price + spellBook.Price_OnceMore * 9;
						Buff_SummonMany.SetOriginalValue( ResGlobalBuff.eClass.None, prices, 1 );

						break;
				}
			}
		}
		else
		{
			// The soul-stone book itself shows no buttons. Summons start from individual hero
			// entries through SelectSoulStone.
			SummonBookButtons.SetActive( false );
			SummonStoneButtons.SetActive( false );

			Buff_StoneSummon.SetOriginalValue( ResGlobalBuff.eClass.None, spellBook.Price, 1 );
		}

		SoulStoneHeros.OpenUI( spellBook );
	}

	/// <summary>
	/// 1. 상점을 갱신해서 보여준 후,
	/// 2. 만약 선택된 상품이 없다면, 선물은 무조건 1번 인덱스이다.
	/// </summary>
	private void UpdateShowSpeelbook()
	{
		// Both lists are rebuilt from scratch from account and resource data on every call.
		spellsBooks.Clear();
		CanSummonStoneHeros.Clear();

		//원래는 accountData에서 소지하고 있는 수만큼 돌며 소환을 판단해야 하나,
		//현재 DB 결과로는 이렇게 밖에 돌리지 못한다.
		foreach( KeyValuePair<int, int> pair in Singleton<AccountInfo>.instance.DicSoulStoneCounts )
		{
			ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature( pair.Key );
			int needCount = Singleton<ResourceManager>.instance.GetResSoulStone( resCreature.Grade ).NeedSoulStone;

			// A hero is summonable when its owned stones reach the need for its grade. For
			// example, 40 owned with 30 needed adds it.
			if( pair.Value >= needCount )
			{
				CanSummonStoneHeros.Add( pair.Key );
			}
		}

		//소울 스톤 소환
		//일반 소환의 책
		List<ResSpellsBook> dicSpellsBooks = Singleton<ResourceManager>.instance.GetResSpellsBookList();
		for( int i = 0; i < dicSpellsBooks.Count; ++i )
		{
			ResItem resItem = Singleton<ResourceManager>.instance.GetResItem( dicSpellsBooks[ i ].ItemIndex );
			if( resItem != null )
			{
				// Owned count is refreshed by item category. A book whose item is missing keeps
				// its old HasCount.
				dicSpellsBooks[ i ].HasCount = Singleton<AccountInfo>.instance.GetSpellBookCount( resItem.ItemCategory );
			}

			bool bIsSpSummon = false;

			DateTime dtStart = dicSpellsBooks[ i ].GetStartDateTime();
			DateTime dtEnd = dicSpellsBooks[ i ].GetEndDateTime();

			// Books whose item lookup returned null are never treated as special books.
			if( resItem != null && resItem.Type == ResItem.eType.Specialspells )
			{
				// A special book counts as active only when both dates are set and server time
				// lies within start to end, both ends included.
				if( dtStart > Utility.Game.DBTimeMinValue && dtEnd > Utility.Game.DBTimeMinValue )
				{
					if( dtStart <= AccountInfo.ServerTime && AccountInfo.ServerTime <= dtEnd )
					{
						bIsSpSummon = true;
					}
				}
			}

			// A book is listed if it is always shown, owned, or an active special. During the
			// tutorial only always-shown books stay.
			if( dicSpellsBooks[ i ].IsAllwaysShow ||
				dicSpellsBooks[ i ].HasCount > 0 || bIsSpSummon )
			{
				if( TutorialManager.isTutorial && !dicSpellsBooks[ i ].IsAllwaysShow )
				{
					continue;
				}

				spellsBooks.Add( dicSpellsBooks[ i ] );
			}
		}
		
		// Entry counts changed, so pool items are re-enabled and repositioned, and the scroll goes
		// back to the top without spring motion.
		ResetBookData( true );
		BookScrollView.ResetPosition();
		BookScrollView.DisableSpring();
		
		UpdateSummonPoint();

		//정보 업데이트 후 선택 업데이트
		if( SelectedBook == null && spellsBooks.Count > 0 )
		{
			//선택된 정볼 없는데, 솔스톤 소환도 할수 없다면
			SelectBookCallback( spellsBooks[ 0 ] );
		}
		else
		{
			// With an existing selection, summonType decides what is restored: the hero, the point
			// entry, or the book.
			switch( summonType )
			{
				case eSummonType.SoulStone:
					ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature( SelectedStonHero );
					ResSoulStone resSoulStone = Singleton<ResourceManager>.instance.GetResSoulStone( resHero.Grade );

					int count = Singleton<AccountInfo>.instance.DicSoulStoneCounts[ SelectedStonHero ];
					// If the hero no longer has enough stones (for example 10 owned, 30 needed),
					// the soul-stone book set by SelectSoulStone is shown instead.
					if( resSoulStone.NeedSoulStone > count )
					{
						//SelectSpeel 에서 Adapt를 해주고 , 만약 그럴수도 없다면 다시 선물상자로 이동해줌
						SelectBookCallback( SelectedBook );
					}
					else
					{
						//선물상자가 적용된 값이라면 그대로 적용해줌
						SelectSoulStone( SelectedStonHero );
					}
					break;

				case eSummonType.SummonPoint:
					OnClick_PointSummonItem();
					break;

				case eSummonType.Spellsbook:
				default:
					SelectBookCallback( SelectedBook );
					break;
			}
		}
	}

	/// <summary>
	/// 소환의 최대 데이타 생성 후 비활성화
	/// </summary>
	private void InitUIBooksData()
	{
		Utility.Game.sharedSB.Length = 0;
		Transform TrWrapContent = WrapContent.transform;
		UnityEngine.Object tempSpellBook = UISummon.GetPrefab_UISpellBook();

		// Builds the pool items named SpellBook_000 to SpellBook_007 and wires both selection
		// callbacks into each one.
		for( int i = 0; i < WrapItemMax; ++i )
		{
			GameObject goSBook = UnityEngine.Object.Instantiate( tempSpellBook ) as GameObject;
			Utility.Game.sharedSB.AppendFormat( "SpellBook_{0:D3}", i );

			goSBook.name = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			Transform trSBook = goSBook.transform;
			trSBook.parent = TrWrapContent;
			trSBook.localPosition = Vector3.zero;
			trSBook.localRotation = Quaternion.identity;
			trSBook.localScale = Vector3.one;

			UISpellBook spellBook = goSBook.GetComponent<UISpellBook>();
			spellBook.eventDele = SelectBookCallback;
			spellBook.eventDele_SoulStone = SelectSoulStone;

			ListSpellBooks.Add( spellBook );
		}
		
		// When summon-point content is locked, the point item is hidden and the list moves to the
		// alternate anchor position.
		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.SUMMON_POINT))
		{
			if (GoSummonPointItem.activeSelf) GoSummonPointItem.SetActive(false);
			TrWrapContent.localPosition = TrWrap_NoSummonPointBtn.localPosition;
		}
	}

	/// <summary>
	/// 데이타를 다시 초기화해서 만든다
	/// </summary>
	/// <param name="bUpdateData"></param>
	private void ResetBookData( bool bUpdateData )
	{
		//추가로 소환 가능한 소울스톤을 추가함
		int iBookCount = this.spellsBooks.Count + this.CanSummonStoneHeros.Count;

		//필요한 만큼 활성화
		WrapContent.minIndex = -1 * iBookCount;
		// The entry count is books plus summonable heroes, and minIndex is its negative because
		// indices run from 0 downward. For example, 3 books and 2 heroes give minIndex -5, with 5
		// of the 8 pool items active.
		for( int i = 0; i < ListSpellBooks.Count; ++i )
		{
			ListSpellBooks[ i ].cachedGameObject.SetActive( i < iBookCount );
		}

		if( WrapContent.cachedGameObject.activeSelf == false )
		{
			WrapContent.cachedGameObject.SetActive( true );
		}

		if( bUpdateData == true )
		{
			// Both calls shown here pass true, so child positions are always reset.
			WrapContent.ResetChildPositions();
		}
	}

	private void OnInitializeBookList( GameObject go, int wrapIndex, int realIndex )
	{
		// Indices arrive as 0, -1, -2 and so on, and the absolute value turns them into slot
		// numbers.
		realIndex = Mathf.Abs( realIndex );

		// Slot 0 is the point-summon entry. Its pool item is hidden, and TrSummonPoint moves to
		// that slot's panel-local position so it scrolls with the list.
		if( realIndex == 0 )
		{
			//첫번째 칸은 포인트용 소환
			ListSpellBooks[ wrapIndex ].cachedGameObject.SetActive( false );

			Vector3 trPosition = BookScrollView.panel.cachedTransform.InverseTransformPoint(go.transform.position);
			TrSummonPoint.localPosition = trPosition;
			
			return;
		}

		//그 외 아울러 소환
		int idx = (realIndex - 1);

		// Heroes come first, then books. With 2 heroes and 3 books, idx 0 and 1 are heroes and idx
		// 2 to 4 are books, with iSpeel = idx - 2.
		if( CanSummonStoneHeros.Count > idx )
		{
			if (ListSpellBooks[wrapIndex].cachedGameObject.activeSelf == false)
			{
				ListSpellBooks[wrapIndex].cachedGameObject.SetActive(true);
			}

			//소울 스톤 업데이트
			ListSpellBooks[wrapIndex].SetData(CanSummonStoneHeros[idx], Singleton<AccountInfo>.instance.DicSoulStoneCounts[CanSummonStoneHeros[idx]]);
		}
		else if( (CanSummonStoneHeros.Count + spellsBooks.Count) > idx )
		{
			int iSpeel = idx - CanSummonStoneHeros.Count;

			if( ListSpellBooks[ wrapIndex ].cachedGameObject.activeSelf == false )
			{
				ListSpellBooks[ wrapIndex ].cachedGameObject.SetActive( true );
			}

			//아이템 업데이트
			ListSpellBooks[ wrapIndex ].SetData( spellsBooks[ iSpeel ] );
		}
		else
		{
            //로테이션될때를 위한 방어로직
            if ( ListSpellBooks[wrapIndex].cachedGameObject.activeSelf == true)
            {
                // Slots past the data are hidden as the wrap content recycles items.
                ListSpellBooks[wrapIndex].cachedGameObject.SetActive(false);
            }
        }
	}

	public void OnClickSummonOnce()
	{
		// The tutorial skips every check and the server call, and plays the effect with one dummy
		// hero.
		if( TutorialManager.isTutorial )
		{
			SummonWindows.SetActive( false );
			List<HeroInfo> hero = new List<HeroInfo>();
			hero.Add( Singleton<TutorialManager>.instance.GetSummonDummyHero() );
			EffectSummon.DoSummon( hero );

			return;
		}

		//인벤토리 보유량 확인
		bool bCanSummon = Singleton<AccountInfo>.instance.CheckEnoughHeroInventory( 1 );

		if( bCanSummon == false )
		{
			return;
		}

		//굴리려는 재화가 부족할 경우
		bCanSummon = Singleton<AccountInfo>.instance.CheckEnoughPrice( SelectedBook.ConsumeType, Buff_Summon.AppliedValue );

		// Order matters: inventory space, then currency, then book count. Any failure returns
		// before the dialog opens.
		if( bCanSummon == false )
		{
			return;
		}

		//스펠의 책을 한장이라도 소비하는지
		bCanSummon = SelectedBook.CheckBookCount( 1 );
		if( bCanSummon == false )
		{
			return;
		}

		//소환 오브젝트를 생성함
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem( SelectedBook.ItemIndex );
		if( resItem.Type == ResItem.eType.SpellsBook )
		{
			// The book line is added only for SpellsBook items. The cost line always follows, for
			// a count of 1.
			Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SummonSpell ), resItem.Name, SelectedBook.NeedCount );
		}

		Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SummonCost ), Buff_Summon.AppliedValue, Utility.Game.GetConsumeTypeOfString( SelectedBook.ConsumeType ), 1 );

		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, PopupSummonOnce, string.Empty, Utility.Game.sharedSB.ToString() );

		Utility.Game.sharedSB.Length = 0;
	}

	private void PopupSummonOnce( bool bResult )
	{
		if( bResult == true )
		{
			// Price is checked again at confirm time. Specialspells books are charged through the
			// stone buff, and OnClickSummonSoulStone also routes them here.
			int price = Buff_Summon.AppliedValue;

			ResItem resItem = Singleton<ResourceManager>.instance.GetResItem( SelectedBook.ItemIndex );
			if( resItem.Type == ResItem.eType.Specialspells )
			{
				price = Buff_StoneSummon.AppliedValue;
			}

			//굴리려는 재화가 부족할 경우
			if( !Singleton<AccountInfo>.instance.CheckEnoughPrice( SelectedBook.ConsumeType, price ) )
			{
				return;
			}

			NetWork_SpellsBook_Use pkt = (NetWork_SpellsBook_Use)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_SPELLSBOOK_USE, NetUseSpellsBook );
			pkt.Send( SelectedBook.ItemIndex, 1, 0 );
		}
	}

	public void OnClickSummonMany()
	{
		//인벤토리 보유량 확인
		bool bCanSummon = Singleton<AccountInfo>.instance.CheckEnoughHeroInventory( UISummon.ManySummonCount );
		if( bCanSummon == false )
		{
			return;
		}

		//굴리려는 재화가 부족할 경우
		bCanSummon = Singleton<AccountInfo>.instance.CheckEnoughPrice( SelectedBook.ConsumeType, Buff_SummonMany.AppliedValue );
		if( bCanSummon == false )
		{
			return;
		}

		//스펠의 책을 한장이라도 소비하는지
		bCanSummon = SelectedBook.CheckBookCount( ManySummonCount );
		if( bCanSummon == false )
		{
			return;
		}

		//소환 오브젝트를 생성함
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem( SelectedBook.ItemIndex );

		if( resItem.Type == ResItem.eType.SpellsBook )
		{
			// The book count in the message is scaled by ten. For example, NeedCount 2 shows 20.
			Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SummonSpell ), resItem.Name, SelectedBook.NeedCount * UISummon.ManySummonCount );
		}

		Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SummonCost ), Buff_SummonMany.AppliedValue, Utility.Game.GetConsumeTypeOfString( SelectedBook.ConsumeType ), UISummon.ManySummonCount );

		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, PopupSummonMany, string.Empty, Utility.Game.sharedSB.ToString() );

		Utility.Game.sharedSB.Length = 0;
	}

	private void PopupSummonMany( bool bResult )
	{
		if( bResult == true )
		{
			//굴리려는 재화가 부족할 경우
			if( !Singleton<AccountInfo>.instance.CheckEnoughPrice( SelectedBook.ConsumeType, Buff_SummonMany.AppliedValue ) )
			{
				return;
			}

			NetWork_SpellsBook_Use pkt = (NetWork_SpellsBook_Use)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_SPELLSBOOK_USE, NetUseSpellsBook );
			pkt.Send( SelectedBook.ItemIndex, UISummon.ManySummonCount, 0 );
		}
	}

	private void NetUseSpellsBook( ErrorCode Code )
	{
		if( Code == ErrorCode.Success )
		{
			// On success the kind is recorded and the window hides. The effect plays only if the
			// server returned heroes, and CloseSummonFX clears them afterwards.
			summonType = eSummonType.Spellsbook;
			
			SummonWindows.SetActive( false );
			if( NetDataManager.SummonHeros.Count > 0 )
			{
				EffectSummon.DoSummon( NetDataManager.SummonHeros );
			}
		}
	}

	/// <summary>
	/// 소울 스톤의 소환을 위한 소화의 책을 체크
	/// </summary>
	public void OnClickSummonSoulStone()
	{
		// The currency check always uses gold here. A Specialspells book reuses the book-use
		// confirmation, while a hero selection goes to PopupSummonStone.
		bool bCanSummon = Singleton<AccountInfo>.instance.CheckEnoughHeroInventory( 1 );
		if( bCanSummon == false )
		{
			return;
		}

		//굴리려는 재화가 부족할 경우
		if( Singleton<AccountInfo>.instance.CheckEnoughPrice( eConsumeType.Gold, Buff_StoneSummon.AppliedValue ) == false )
		{
			return;
		}

		//소환 오브젝트를 생성함
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem( SelectedBook.ItemIndex );
		if( resItem.Type == ResItem.eType.Specialspells )
		{
			Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SummonSpell ), resItem.Name, SelectedBook.NeedCount );
			Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SummonCost ), Buff_StoneSummon.AppliedValue, Utility.Game.GetConsumeTypeOfString( SelectedBook.ConsumeType ), 1 );

			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, PopupSummonOnce, string.Empty, Utility.Game.sharedSB.ToString() );

			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			ResCreature resHero = Singleton<ResourceManager>.instance.GetResCreature( SelectedStonHero );
			// For a hero, the message names soul stones and the need for the hero's grade.
			Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SummonSpell ), Localization.Get( LocKeys.SoulStone ), Singleton<ResourceManager>.instance.GetResSoulStone( resHero.Grade ).NeedSoulStone );
			Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Msg_SummonCost ), Buff_StoneSummon.AppliedValue, Utility.Game.GetConsumeTypeOfString( SelectedBook.ConsumeType ), 1 );

			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Both, PopupSummonStone, string.Empty, Utility.Game.sharedSB.ToString() );

			Utility.Game.sharedSB.Length = 0;
		}
	}

	private void PopupSummonStone( bool bResult )
	{
		// With no hero selected, nothing is sent even if the user confirms.
		if( SelectedStonHero == 0 )
		{
			return;
		}

		if( bResult == true )
		{
			//굴리려는 재화가 부족할 경우
			if( !Singleton<AccountInfo>.instance.CheckEnoughPrice( eConsumeType.Gold, Buff_StoneSummon.AppliedValue ) )
			{
				return;
			}

			NetWork_SummonSoulStone pkt = (NetWork_SummonSoulStone)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_SUMMON_SOULSTONE, NetUseSoulStone);
			pkt.Send( SelectedStonHero );
		}
	}

	private void NetUseSoulStone( ErrorCode Code )
	{
		// The packet is fetched again to read SummonHero. It is cleared in every outcome so a
		// later reply cannot reuse it.
		NetWork_SummonSoulStone pkt = (NetWork_SummonSoulStone)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_SUMMON_SOULSTONE );
		if( Code == ErrorCode.Success )
		{
			summonType = eSummonType.SoulStone;
			
			SummonWindows.SetActive( false );
			if( pkt.SummonHero != null )
			{
				List<HeroInfo> hero = new List<HeroInfo>();
				hero.Add( pkt.SummonHero );
				EffectSummon.DoSummon( hero );
			}

		}

		pkt.SummonHero = null;
	}

	private void NotEnoughDelegate_SpeelBook( bool bResult )
	{
		if( bResult == false )
		{
			return;
		}

		// Every book index takes the default case, which opens the shop on the SpellsBook key
		// category.
		switch( SelectedBook.ItemIndex )
		{
			default:
				Popup_Shop.instance.OpenUI( ResItem.eType.SpellsBook, EShopMainCategory.Key );
				break;
		}
	}

	public void OnClick_PointSummonItem()
	{
		// Shows the point-summon details, clears the hero selection and leaves only the point
		// button visible. SelectedBook is left as it was.
		SpBookIcon.spriteName = "Atlas01/CommonAtlas/Icon_Guildpoint";
		LbBookName.text = Localization.Get("SummonPoint");
		LbBookDesc.text = Localization.Get("SummonPointDesc");

		SelectedStonHero = 0;
		LbBookTime.text = string.Empty;

		SummonBookButtons.SetActive(false);
		SummonStoneButtons.SetActive(false);

		BtSummonPoint.SetActive(true);
		SoulStoneHeros.CloseUI();
	}

	/// <summary>
	/// 포인트 상점 팝업 알랏
	/// </summary>
	public void OnClick_DoPointSummon()
	{
		Popup_SummonPoint.instance.OpenPopup(NetUseSummonPoint);
	}
	
	/// <summary>
	/// 포인트 수치 갱신
	/// </summary>
	private void UpdateSummonPoint()
	{
		Utility.Game.sharedSB.Length = 0;
		// Shown as current points over the cheapest cost, for example 45/100.
		Utility.Game.sharedSB.AppendFormat("{0}/{1}", Singleton<AccountInfo>.instance.account.SummonPoint, MinSummonPoint);
		LbSummonPoint.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}
	
	/// <summary>
	/// 컨펌 바이 서버콜
	/// </summary>
	/// <param name="Code"></param>
	private void NetUseSummonPoint( ErrorCode Code )
	{
		if( Code == ErrorCode.Success )
		{
			// Recording SummonPoint makes isCanSummonOnceMore false, and the next rebuild
			// reselects the point entry.
			summonType = eSummonType.SummonPoint;
			
			SummonWindows.SetActive( false );
			if( NetDataManager.SummonHeros.Count > 0 )
			{
				EffectSummon.DoSummon( NetDataManager.SummonHeros );
			}
		}
	}
	
#endregion ~For Summon

#region ForUnityGetter
	public static UnityEngine.Object GetPrefab_UISpellBook()
	{
		// Loads the list-item prefab by name from the UIShopSummon asset bundle.
		return ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UIShopSummon, UISpellBook, ResourceManager.StringKeys.ext, false );
	}

	public static UnityEngine.Object GetPrefab_UISoulStoneHero()
	{
		return ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UIShopSummon, UISoulStoneHero, ResourceManager.StringKeys.ext, false );
	}
#endregion ~ForUnityGetter

	/// <summary>
	/// 어떤 종류의 소환을 했느냐에 따라 2, 3 봉투 소환이 구분됨
	/// </summary>
	private enum eSummonType
	{
		/// <summary>
		/// Values record the last successful summon kind. Spellsbook is set in Awake and is also
		/// the switch's default path.
		/// </summary>
		SoulStone = 0,
		SummonPoint = 1,
		Spellsbook = 2,
	}
}
