/*
 * Lets the player instantly complete a map either once or iMultiCount times. OpenPopup stores the
 * mode and map and sets both buff marks from the map's admission key, using the sign key class in
 * awaken mode and the story key class otherwise. The buttons call RequestInstantComplete, which
 * picks the key cost and checks tickets, keys and, in awaken mode, the constellation entry limit.
 * NetReq then sends the request with a fresh or cleared ResultData, and a successful reply passes
 * that same object to the auto battle result popup.
 */
using Utility;

public class Popup_InstantComplete : SingletonUiInterface
{
	protected static Popup_InstantComplete s_Instance = null;

	eBattleMode_Server			battleMode;

	public UILabel				LbSelect_One;
	public GlobalBuffMark		Buff_One;
	public UILabel				LbSelect_Multi;
	public GlobalBuffMark		Buff_Multi;
	public UISprite				SpDesc;
	public ButtonGoods			GoodsClearTicket;

	AutoBattleResultData		ResultData;
	int iSelectCount;
	long[] HeroSeqs;
	int mapIndex;
	/// <summary>
	/// Size of the multi run, used for the label, the buff cost and OnClick_Multi.
	/// </summary>
	readonly int iMultiCount = 10;

	public static Popup_InstantComplete instance
	{
		get
		{
			if( s_Instance == null )
			{
				s_Instance = UnityEngine.Object.FindObjectOfType( typeof( Popup_InstantComplete ) ) as Popup_InstantComplete;
			}
			if( s_Instance == null )
			{
				UnityEngine.GameObject go = UnityEngine.Object.Instantiate( ResourceManager.LoadData<UnityEngine.GameObject>( AssetBundleNames.UIBattle, typeof( Popup_InstantComplete ).Name, ResourceManager.StringKeys.ext, false ) );
				s_Instance = go.GetComponent( typeof( Popup_InstantComplete ) ) as Popup_InstantComplete;

				s_Instance.Init();
			}
			return s_Instance;
		}
	}

	public void OnDestroy()
	{
		s_Instance = null;
	}

	protected virtual void Awake()
	{
		if( s_Instance == null )
		{
			s_Instance = cachedGameObject.GetComponent<Popup_InstantComplete>();
		}
		else if( s_Instance != this )
		{
			UnityEngine.Object.Destroy( this );
			return;
		}
	}

	public override void Init()
	{
		base.Init();

		// The count labels are set once, at Init.
		LbSelect_One.text	= Utility.Game.AppendForamtString( Localization.Get( LocKeys.InstantCompleteCount ), 1 );
		LbSelect_Multi.text	= Utility.Game.AppendForamtString( Localization.Get( LocKeys.InstantCompleteCount ), iMultiCount );
	}

	public void OpenPopup( eBattleMode_Server InType, int InMapIndex, ResultDelegate resultDele = null )
	{
		battleMode = InType;

		mapIndex = InMapIndex;
		ResMap resMap = Singleton<ResourceManager>.instance.GetResMap( mapIndex );

		ResGlobalBuff.eClass classType = ResGlobalBuff.eClass.Storykey_Dec;
		if( battleMode == eBattleMode_Server.MODE_AWAKEN ) classType = ResGlobalBuff.eClass.Signkey_Dec;
		Buff_One.SetOriginalValue( classType, resMap.AdmissionKey, 1 );
		Buff_Multi.SetOriginalValue( classType, resMap.AdmissionKey, iMultiCount );
		SpDesc.cachedGameObject.SetActive( true );

		OpenWindow( resultDele );
	}

	/// <summary>
	/// Refreshes the clear ticket display every frame while the popup is enabled.
	/// </summary>
	void Update()
	{
		GoodsClearTicket.UpdateGoodsValue();
	}

	void RequestInstantComplete( int iCount )
	{
		iSelectCount = iCount;
		// A count of 10 uses Buff_Multi's applied key cost, and any other count uses Buff_One's.
		int iNeedKeyValue = iSelectCount == iMultiCount ? Buff_Multi.AppliedValue : Buff_One.AppliedValue;

		// 식각 튜토리얼일 경우 : 튜토리얼 메세지 팝업을 한다
		if (TutorialManager.isTutorial)
		{
			// The tutorial skips the normal checks: when either resource is short, bCanChallenge
			// is false and NetReq returns without sending.
			bool bCanChallenge = (Singleton<AccountInfo>.instance.account.Clearticket >= iSelectCount) && (Singleton<AccountInfo>.instance.account.GameKey >= iNeedKeyValue);
			Singleton<TutorialManager>.instance.SetChooseMessage(bCanChallenge);

			NetReq_InstantComplete(bCanChallenge);
			return;
		}

		// A shortage of either tickets or keys stops the request.
		if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Clearticket, iSelectCount))
			return;
		if (!Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.Key, iNeedKeyValue))
			return;

		if (Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON) && (battleMode == eBattleMode_Server.MODE_AWAKEN))
		{
			// Remaining entries are max(0, limit minus entered); for example, limit 5 with 3 used
			// leaves 2, so 1 run passes and 10 is refused.
			int iLeftCount = UnityEngine.Mathf.Max(0, Singleton<ResourceManager>.instance.GetLockSubValue(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON) - Singleton<AccountInfo>.instance.account.constellationEnterCount);
			if (iSelectCount > iLeftCount)
			{
				Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get(LocKeys.NotEnoughConstellEnter), null, null);
				return;
			}
		}

		NetReq_InstantComplete(true);
	}

	void NetReq_InstantComplete( bool bResult )
	{
		if( bResult == false ) return;

		// ResultData is reused across requests and cleared so earlier results do not mix in.
		if( ResultData == null )
		{
			ResultData = new AutoBattleResultData();
		}
		else
		{
			ResultData.Clear();
		}

		var packet = ( NetWork_Precede_InstantComplete )Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_PRECEDE_INSTANTCOMPLETE, this.NetAck_InstantComplete );
		packet.Send( (int)battleMode, mapIndex, iSelectCount, ResultData );
	}

	void NetAck_InstantComplete( ErrorCode Code )
	{
		if( Code != ErrorCode.SUCCESS ) return;

		// The result popup gets the same count, data and map that were sent.
		Popup_AutoBattleResult.instance.OpenResult( Popup_AutoBattleResult.eType.WorldMapInstantComplete, iSelectCount, ResultData, mapIndex );

		// A pending account level-up opens after the result popup.
		if( Popup_AccountLevelUp.bLevelUp )
		{
			Popup_AccountLevelUp.instance.OpenWindow( null );
		}
	}

	public void OnClick_One()
	{
		RequestInstantComplete( 1 );
	}
	public void OnClick_Multi()
	{
		RequestInstantComplete( iMultiCount );
	}

}
