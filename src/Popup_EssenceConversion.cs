/*
 * Converts essence between three tiers for gold. Combine turns Low into Middle or Middle into
 * High, and Breakdown turns High into Middle or Middle into Low. Selecting a tab or tier goes
 * through DoSelectEssence, which loads the owned amount, ratio and cost for that pair, picks the
 * matching increase and decrease handlers and redraws the labels. The handlers step iTryCount and
 * derive the source and result amounts from it. OnClickConversion checks gold and asks for
 * confirmation, then DoConversion sends the request; on success the selection and totals are
 * reloaded.
 */
using UnityEngine;

public class Popup_EssenceConversion : SingletonUiInterface
{
	[SerializeField] private UISprite	SpSourceIcon	= null;
	[SerializeField] private UILabel	LbSourceName	= null;
	[SerializeField] private UILabel	LbSourceCount	= null;
	
	[SerializeField] private UISprite	SpDestIcon		= null;
	[SerializeField] private UILabel	LbDestName		= null;
	[SerializeField] private UILabel	LbDestCount		= null;
	
	[SerializeField] private UILabel	LbTryCount		= null;
	[SerializeField] private UILabel	LbDesc			= null;
	[SerializeField] private UILabel	LbConversion	= null;
	[SerializeField] private UILabel	LbCost			= null;		// Gold
	
	[SerializeField] private UIButton	BtConversion	= null;
	
	[SerializeField] private SimpleTabs	Tabs			= null;
	[SerializeField] private UILabel[]	LbEssenceCount	= null;
	[SerializeField] private Transform[]TrEssenceItems	= null;
	[SerializeField] private UISprite[]	SpDisableBG		= null;
	
	[SerializeField] private UISprite	SpSelectLine	= null;

	
	enum ECommandType
	{
		Combine		= 0,
		Breakdown	= 1,
	}
	
	enum EEssenceType
	{
		Low			= 0,
		Middle		= 1,
		High		= 2,
	}
	
	private string		strLocRunKey	= string.Empty;
	private string		strLocFromKey	= string.Empty;
	private string		strLocToKey		= string.Empty;
	
	private EmptyDelegate EventDele_OnClickInc;
	private EmptyDelegate EventDele_OnClickDec;
	
	private ECommandType	eCmdType		= ECommandType.Combine;
	private EEssenceType	eEssenceType	= EEssenceType.Low;
	
	private int				iTryCount		= 0;
	private int				iCurCount		= 0;		// Cost Essence Count
	private int				iResultCount	= 0;		// Result Essence Count
	
	private int				iMaxCount		= 0;
	private int				iConversionCount= 0;
	private int				iConversionCost = 0;
	
	#region SingletonUiInterface Methods
	protected static Popup_EssenceConversion s_Instance = null;
	public override void Init()
	{
		base.Init();

		Tabs.Init(false);
		// Tab index maps straight onto ECommandType: 0 is Combine, 1 is Breakdown.
		Tabs.SelectedCallback = OnSelectTab;
	}

	public void OpenPopup(ResultDelegate resultDele = null)
	{
		OpenWindow(resultDele);

		// Every open starts on Combine with Low essence, whatever was chosen before.
		eCmdType = ECommandType.Combine;
		eEssenceType = EEssenceType.Low;
	
		Tabs.ChangeTabImage((int)eCmdType);
	
		DoSelectEssence(eEssenceType);
		UpdateTotalCount();
	}

	public void OnSelectTab(int index)
	{
		eCmdType = (ECommandType)index;
		
		// Combine has no High source and Breakdown has no Low source, so an invalid tier falls
		// back to Middle before reloading.
		if ( ECommandType.Combine == eCmdType )
 		{
			if ( eEssenceType == EEssenceType.High )
			{
				eEssenceType = EEssenceType.Middle;
			}
		}
		else
		{
			if ( eEssenceType == EEssenceType.Low )
			{
				eEssenceType = EEssenceType.Middle;
			}
		}
		
		DoSelectEssence(eEssenceType);
	}

	private void DoSelectEssence( EEssenceType InEssenceType )
	{
		eEssenceType	= InEssenceType;
		// Any pending amount is dropped on each selection, including the reload after a successful
		// conversion.
		iCurCount		= 0;
		iTryCount		= 0;
		iResultCount	= 0;
		
		if ( ECommandType.Combine == eCmdType )
		{
			if ( eEssenceType == EEssenceType.Low )
			{
				iMaxCount			= Singleton<AccountInfo>.instance.account.LowEssenceCount;
				strLocFromKey		= LocKeys.LowEssence;
				strLocToKey			= LocKeys.MiddleEssence;
				iConversionCount	= NetDataManager.iL2MEssenceCount;
				iConversionCost		= NetDataManager.iL2MEssenceCost;
			}
			else if ( eEssenceType == EEssenceType.Middle )
			{
				iMaxCount			= Singleton<AccountInfo>.instance.account.MiddleEssenceCount;
				strLocFromKey		= LocKeys.MiddleEssence;
				strLocToKey			= LocKeys.HighEssence;
				iConversionCount	= NetDataManager.iM2HEssenceCount;
				iConversionCost		= NetDataManager.iM2HEssenceCost;
			}
			else
			{
				// Returns after only resetting the counts for a tier this mode can't use.
				// OnSelectTab and the tier click handlers keep that from happening.
				return;
			}
			
			strLocRunKey			= LocKeys.EssenceCombineTip;
			EventDele_OnClickInc	= DoIncCombineCount;
			EventDele_OnClickDec	= DoDecCombineCount;
			
			LbConversion.text		= Localization.Get( LocKeys.EssenceCombineRun );
		}
		else
		{
			if ( eEssenceType == EEssenceType.High )
			{
				iMaxCount			= Singleton<AccountInfo>.instance.account.HighEssenceCount;
				strLocFromKey		= LocKeys.HighEssence;
				strLocToKey			= LocKeys.MiddleEssence;
				// Breakdown reuses the ratio and cost of the reverse combine: High to Middle takes
				// the Middle-to-High values, and Middle to Low takes the Low-to-Middle values.
				iConversionCount	= NetDataManager.iM2HEssenceCount;
				iConversionCost		= NetDataManager.iM2HEssenceCost;
			}
			else if ( eEssenceType == EEssenceType.Middle )
			{
				iMaxCount			= Singleton<AccountInfo>.instance.account.MiddleEssenceCount;
				strLocFromKey		= LocKeys.MiddleEssence;
				strLocToKey			= LocKeys.LowEssence;
				iConversionCount	= NetDataManager.iL2MEssenceCount;
				iConversionCost		= NetDataManager.iL2MEssenceCost;
			}
			else
			{
				return;
			}
			
			strLocRunKey			= LocKeys.EssenceBreakdownTip;
			EventDele_OnClickInc	= DoIncBreakdownCount;
			EventDele_OnClickDec	= DoDecBreakdownCount;
			
			LbConversion.text		= Localization.Get( LocKeys.EssenceBreakdownRun );
		}
		
		LbSourceName.text			= Localization.Get( strLocFromKey );
		LbDestName.text				= Localization.Get( strLocToKey );
		
		UpdateCost();
		UpdateDesc();
		UpdateControlCount();
		UpdateSelectLine();
		UpdateEssenceBtnState();
	}
	
	private void UpdateCost()
	{
		LbCost.text = Utility.Game.GetMoneyFormatString(iConversionCost);
	}
	
	private void UpdateDesc()
	{
		Utility.Game.sharedSB.Length = 0;
		// The tip string gets the source name, source amount, target name and result amount as
		// arguments 0 to 3.
		Utility.Game.sharedSB.AppendFormat(Localization.Get(strLocRunKey), Localization.Get(strLocFromKey), iCurCount, Localization.Get(strLocToKey), iResultCount);
		LbDesc.text					= Utility.Game.sharedSB.ToString();
		
		Utility.Game.sharedSB.Length = 0;
	}

	private void UpdateControlCount()
	{
		LbTryCount.text			= Utility.Game.GetMoneyFormatString(iTryCount);
		LbSourceCount.text		= Utility.Game.GetMoneyFormatString(iCurCount);
		LbDestCount.text		= Utility.Game.GetMoneyFormatString(iResultCount);
		
		// The convert button is enabled only while at least one try is chosen. SetState Normal
		// runs only when the button changes from disabled.
		if ( 0 < iTryCount )
		{
			if ( false == BtConversion.isEnabled )
			{
				BtConversion.SetState( UIButtonColor.State.Normal, true );
				BtConversion.isEnabled	= true;
			}
		}
		else
		{
			BtConversion.SetState( UIButtonColor.State.Disabled, false );
			BtConversion.isEnabled	= false;
		}
	}
	
	private void UpdateTotalCount()
	{
		// Labels 0, 1 and 2 show the account's Low, Middle and High totals.
		LbEssenceCount[0].text = Utility.Game.GetMultiPlyValueFormat(Singleton<AccountInfo>.instance.account.LowEssenceCount);
		LbEssenceCount[1].text = Utility.Game.GetMultiPlyValueFormat(Singleton<AccountInfo>.instance.account.MiddleEssenceCount);
		LbEssenceCount[2].text = Utility.Game.GetMultiPlyValueFormat(Singleton<AccountInfo>.instance.account.HighEssenceCount);
	}
	
	private void UpdateSelectLine()
	{
		// Moves the selection marker under the chosen tier's item and resets its local position
		// and scale so it sits on it.
		SpSelectLine.cachedTransform.parent		= TrEssenceItems[(int)eEssenceType];
		SpSelectLine.cachedTransform.localPosition	= Vector3.zero;
		SpSelectLine.cachedTransform.localScale		= Vector3.one;
	}
	
	private void UpdateEssenceBtnState()
	{
		// Combine covers index 2 and Breakdown covers index 0, the same values as the tiers each
		// mode refuses. The activeSelf checks skip redundant SetActive calls.
		if ( ECommandType.Combine == eCmdType )
		{
			if ( SpDisableBG[2].cachedGameObject.activeSelf == false )
				SpDisableBG[2].cachedGameObject.SetActive( true );
			
			if ( SpDisableBG[0].cachedGameObject.activeSelf == true )
				SpDisableBG[0].cachedGameObject.SetActive( false );
				
			if ( SpDisableBG[1].cachedGameObject.activeSelf == true )
				SpDisableBG[1].cachedGameObject.SetActive( false );
		}
		else
		{
			if ( SpDisableBG[2].cachedGameObject.activeSelf == true )
				SpDisableBG[2].cachedGameObject.SetActive( false );
			
			if ( SpDisableBG[1].cachedGameObject.activeSelf == true )
				SpDisableBG[1].cachedGameObject.SetActive( false );
			
			if ( SpDisableBG[0].cachedGameObject.activeSelf == false )
				SpDisableBG[0].cachedGameObject.SetActive( true );
		}
	}
	
	private void DoConversion(bool bResult)
	{
		// bResult is the answer from the message box; only true sends a request.
		if ( true == bResult )
		{
			ResItem.eType eDestType		= ResItem.eType.None;
			ResItem.eType eCommandType	= ResItem.eType.None;
			
			if ( ECommandType.Combine == eCmdType )
			{
				if ( EEssenceType.Low == eEssenceType )
				{
					eDestType		= ResItem.eType.MIDDLE_ESSENCE;
					eCommandType	= ResItem.eType.LOW_ESSENCE;
				}
				else if ( EEssenceType.Middle == eEssenceType )
				{
					eDestType		= ResItem.eType.HIGH_ESSENCE;
					eCommandType	= ResItem.eType.MIDDLE_ESSENCE;
				}
			}
			else
			{
				if ( EEssenceType.High == eEssenceType )
				{
					eDestType		= ResItem.eType.MIDDLE_ESSENCE;
					eCommandType	= ResItem.eType.HIGH_ESSENCE;
				}
				else if ( EEssenceType.Middle == eEssenceType )
				{
					eDestType		= ResItem.eType.LOW_ESSENCE;
					eCommandType	= ResItem.eType.MIDDLE_ESSENCE;
				}
			}
			
			NetWork_Convert_Essence Packet	= (NetWork_Convert_Essence)Singleton<NetWorkObject>.instance.GetPacket( PacketCode.COMM_PROTOCOL_CONVERT_ESSENCE, NetConversion, 0.0f );
			
			// Sends the source item type, the target item type and iCurCount, the source amount
			// computed by the handlers.
			Packet.Send( (int)eCommandType, (int)eDestType, iCurCount );
		}
	}
	
	private void NetConversion( ErrorCode Code )
	{
		// On success the tier is reloaded, so the maximum comes from the updated account and the
		// counts return to 0. For any other code this method changes nothing and the pending
		// amount stays.
		if ( ErrorCode.SUCCESS == Code )
		{
			DoSelectEssence( eEssenceType );
			UpdateTotalCount();
		}
	}
	#endregion
	
	public void OnClickClose()
	{
		CloseWindow(true);
	}
	
	private void DoIncCombineCount()
	{
		// Each try consumes iConversionCount source and yields one result. For example, ratio 3
		// with 10 owned allows tries 1, 2 and 3 (source 3, 6, 9); a fourth would need 12, so
		// nothing changes.
		int		iBaseCount	= (iTryCount + 1) * iConversionCount;
		
		if ( iMaxCount >= iBaseCount )
		{
			++iTryCount;
			iCurCount		= iBaseCount;
			iResultCount	= iTryCount;
		}
		
		UpdateDesc();
		UpdateControlCount();
	}
	
	private void DoDecCombineCount()
	{
		// Mathf.Max keeps the try count from going below 0, and both amounts are recomputed from
		// it.
		iTryCount					= Mathf.Max(0, iTryCount-1);
		int	iBaseCount				= iTryCount * iConversionCount;
		
		iCurCount					= iBaseCount;
		iResultCount				= iTryCount;
		
		UpdateDesc();
		UpdateControlCount();
	}
	
	private void DoIncBreakdownCount()
	{
		// Each try consumes one source and yields iConversionCount results. For example, ratio 3
		// with 2 owned allows try 1 (1 to 3) and try 2 (2 to 6), then stops because 2 is not
		// greater than 2.
		int		iBaseCount	= (iTryCount + 1) * iConversionCount;
		
		if ( iMaxCount > iTryCount )
		{
			++iTryCount;
			
			iCurCount		= iTryCount;
			iResultCount	= iBaseCount;
		}
		
		UpdateDesc();
		UpdateControlCount();
	}
	
	private void DoDecBreakdownCount()
	{
		iTryCount					= Mathf.Max(0, iTryCount-1);
		int	iBaseCount				= iTryCount * iConversionCount;
		
		iCurCount					= iTryCount;
		iResultCount				= iBaseCount;
		
		UpdateDesc();
		UpdateControlCount();
	}
	

	public void OnClickConversion()
	{
		// Checks gold against iConversionCost, the same value shown in LbCost. If the check fails,
		// no confirmation box opens.
		if ( false == Singleton<AccountInfo>.instance.CheckEnoughPrice( eConsumeType.Gold, iConversionCost, false ) )
		{
			return;
		}
		
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, DoConversion, null, Localization.Get(LocKeys.EssenceConvertConfirm));
	}
	
	public void OnClickInc()
	{
		// The handler is whichever one DoSelectEssence last assigned; OpenPopup assigns one before
		// returning.
		EventDele_OnClickInc();
	}
	
	public void OnClickDec()
	{
		EventDele_OnClickDec();
	}
	
	public void OnClickLowEssence()
	{
		// Low can only be a source when combining.
		if ( eCmdType == ECommandType.Breakdown )
		{
			return;
		}
	
		DoSelectEssence(EEssenceType.Low);
	}
	
	public void OnClickMiddleEssence()
	{
		DoSelectEssence(EEssenceType.Middle);
	}
	
	public void OnClickHighEssence()
	{
		// High can only be a source when breaking down.
		if ( eCmdType == ECommandType.Combine )
		{
			return;
		}
	
		DoSelectEssence(EEssenceType.High);
	}

	#region Singleton
	public static Popup_EssenceConversion instance
	{
		get
		{		
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_EssenceConversion)) as Popup_EssenceConversion;
			}
			
			if(s_Instance == null)
			{
				// Loads the class-named prefab from the UIDeathKnight bundle when no instance is
				// live; Init runs only on this path.
				GameObject obj = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIDeathKnight, typeof(Popup_EssenceConversion).Name, ResourceManager.StringKeys.ext)) as GameObject;
				s_Instance = obj.GetComponent(typeof(Popup_EssenceConversion)) as Popup_EssenceConversion;
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}
	
	public void OnDestroy()
	{
		s_Instance = null;
	}
	//------------------------------------------------------
	//------------------------------------------------------

	protected virtual void Awake()
	{
		if( s_Instance == null )
		{
			s_Instance = cachedGameObject.GetComponent<Popup_EssenceConversion>();
		}
		else
		{
			if( s_Instance != this )
			{
				// Removes only the duplicate component, leaving its GameObject in place.
				Destroy(this);
			}
		}
	}
	#endregion
}
