/*
 * Draws one row of the laboratory resource-research list. The row reads its ResourceItem from the
 * Lab_ResearchResCtrl singleton by the index given to SetData. It renders the Ready, Research and
 * GetItem states with different buttons, colours and effects, and its click handlers pass the same
 * index back to the controller. RefreshData redraws the whole row, and UpdateData is the cheaper
 * periodic pass. While a tutorial runs, the row always shows a fixed Ready look. The row records
 * which effects should be visible, so a parent can hide them while it is off-screen and restore
 * them later.
 */
using UnityEngine;

public class UILab_Resource : MonoBehaviour
{
	protected GameObject	mGo;
	[HideInInspector]
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	/// <summary>
	/// Index of this row's item in Lab_ResearchResCtrl; every lookup and click uses it.
	/// </summary>
	[HideInInspector]
	public int		iRefIndex;
	public GameObject	GmBuffInfo;

	public UISprite		SpBoardBG;
	public UIButton		BtCostInc;
	public UIButton		BtCostDec;
	public UIButton		BtCostMax;
	public UISprite		SpItemIcon;
	public UILabel		LbItemName;
	public UILabel		LbGetItemCount;
	public UILabel		LbTime;
	public UILabel		LbCostCount;
	public UILabel		LbCommandName;
	public UIButton		BtCommand;
	public GameObject	GmResearchIngEffect;
	public GameObject	GmResearchGetItemEffect;

	#region CullEffect
	public UIWidget	CullEffectRect;

	/// <summary>
	/// Record which effects RefreshData left on, so UpdateCullEffect can bring back only those
	/// after hiding them.
	/// </summary>
	private bool	isCullResearchIngEffect = false;
	private bool	isCullResearchGetItemEffect = false;

	public bool		isEnableCullEffect	{ get{ return (isCullResearchIngEffect || isCullResearchGetItemEffect); } }
	#endregion

	#region NGUI Info
	static readonly	string strBG_On				= "he_18";
	static readonly string strBG_Off			= "he_17";
	static readonly string BtnSprName_Ready		= "he_29";
	static readonly string BtnSprName_Research	= "ui_button_lab_02";
	static readonly string BtnSprName_GetItem	= "ui_button_lab_01";

	static readonly Color32 FontColor_Disable	      = new Color32( 84,  64,  64, 255);
	static readonly Color32 ItemCountColor_Normal     = new Color32(255, 157,  71, 255);
	static readonly Color32 ResearchTimeColor_Normal  = new Color32(136, 220,   3, 255);
	static readonly Color32 ResearchTimeColor_Research= new Color32(255,  23,  37, 255);
	#endregion

	/// <summary>
	/// Last state UpdateData saw. SetData resets it to None, so the first UpdateData for an item in
	/// a state other than Ready or Research forces a full redraw.
	/// </summary>
	Lab_ResearchResCtrl.EState	eOldState = Lab_ResearchResCtrl.EState.None;


	/// <summary>
	/// The buff panel starts hidden until RefreshData or UpdateData finds an active buff.
	/// </summary>
	void Awake()
	{
		if ( GmBuffInfo != null && GmBuffInfo.activeSelf == true )
			GmBuffInfo.SetActive(false);
	}

	/// <summary>
	/// Binds the row to an item, sets its icon and name once, and then draws the rest. During the
	/// tutorial, the EXPDrug row also puts tutorial markers on the increase and command buttons.
	/// </summary>
	public void SetData(int InIndex)
	{
		iRefIndex = InIndex;

		Lab_ResearchResCtrl.ResourceItem pItem = SingletonTemplate<Lab_ResearchResCtrl>.Instance.GetResourceItem(iRefIndex);
		if ( pItem != null )
		{
			#region Tutorial
			if (TutorialManager.isTutorial && pItem.resItem.Type == ResItem.eType.EXPDrug)
			{
				TutorialManager.CreateTutorialObject<TutorialObject>(BtCostInc.gameObject, 50401);
				TutorialManager.CreateTutorialObject<TutorialObject>(BtCommand.gameObject , 50402);
			}
			#endregion

			SpItemIcon.spriteName = pItem.resItem.IconName;
			LbItemName.text = pItem.resItem.Name;
		}

		eOldState = Lab_ResearchResCtrl.EState.None;
		RefreshData();
	}

	public void RefreshData()
	{
		// The tutorial ignores the item's real state and uses the fixed Ready layout.
		if ( TutorialManager.isTutorial == true )
		{
			RefreshItemData_Tutorial();
			return;
		}

		Lab_ResearchResCtrl.ResourceItem pItem = SingletonTemplate<Lab_ResearchResCtrl>.Instance.GetResourceItem(iRefIndex);
		if ( pItem != null )
		{
			RefreshGetItemCount(pItem);

			// The cost turns red once the spent count reaches MaxCostKey; otherwise it is orange.
			if( pItem.iCostCount >= pItem.resResearchItem.MaxCostKey )
				LbCostCount.color = ResearchTimeColor_Research;
			else
				LbCostCount.color = new Color32(220, 137, 13, 255);

			Lab_ResearchResCtrl.EState	eNewState = (Lab_ResearchResCtrl.EState)(TutorialManager.isTutorial ? 0 : (int)pItem.eCurState);
			switch( pItem.eCurState )
			{
			case Lab_ResearchResCtrl.EState.Ready:
				{
					BtCostInc.isEnabled = true;
					BtCostDec.isEnabled = true;
					BtCostMax.isEnabled = true;

					// The total research time is split for display. For example, 135 minutes gives
					// 2 hours and 15 minutes, and seconds are always 0.
					int	iTotalMin		= pItem.GetTotalMin();
					int	iDispHour		= iTotalMin / 60;
					int	iDispMin		= iTotalMin % 60;
					// The StringBuilder is shared, so it is cleared before and after use to avoid
					// mixing in another caller's text.
					Utility.Game.sharedSB.Length = 0;
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_TimeFormat), iDispHour, iDispMin, 0 );
					LbTime.text = Utility.Game.sharedSB.ToString();
					Utility.Game.sharedSB.Length = 0;

					LbCommandName.text	= Localization.Get(LocKeys.Laboratory_ResearchStep1);

					SpBoardBG.spriteName = strBG_On;

					LbTime.color = ResearchTimeColor_Normal;
					// An item that yields nothing dims both the count and the time.
					if ( pItem.iGetItemCount == 0 )
					{
						LbGetItemCount.color = FontColor_Disable;
						LbTime.color		 = FontColor_Disable;
					}
					else
					{
						LbGetItemCount.color = ItemCountColor_Normal;
						LbTime.color = ResearchTimeColor_Normal;
					}

					BtCommand.normalSprite = BtnSprName_Ready;

					if( GmResearchIngEffect.activeSelf == true )
						GmResearchIngEffect.SetActive(false);

					if( GmResearchGetItemEffect.activeSelf == true )
						GmResearchGetItemEffect.SetActive(false);
				}
				break;

			case Lab_ResearchResCtrl.EState.Research:
				{
					BtCostInc.isEnabled = false;
					BtCostDec.isEnabled = false;
					BtCostMax.isEnabled = false;

					LbCommandName.text	= Localization.Get(LocKeys.Laboratory_ResearchStep2);

					SpBoardBG.spriteName = strBG_Off;

					LbTime.color = ResearchTimeColor_Research;
					LbGetItemCount.color = ItemCountColor_Normal;

					BtCommand.normalSprite = BtnSprName_Research;

					// The countdown is drawn at once so the row doesn't show stale Ready text
					// until the next UpdateData.
					UpdateResearchLeftTime(pItem);
					
					if( GmResearchIngEffect.activeSelf == false )
						GmResearchIngEffect.SetActive(true);

					if( GmResearchGetItemEffect.activeSelf == true )
						GmResearchGetItemEffect.SetActive(false);
				}
				break;

			case Lab_ResearchResCtrl.EState.GetItem:
				{
					BtCostInc.isEnabled = false;
					BtCostDec.isEnabled = false;
					BtCostMax.isEnabled = false;

					Utility.Game.sharedSB.Length = 0;
					Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_TimeFormat), 0, 0, 0 );
					LbTime.text = Utility.Game.sharedSB.ToString();
					Utility.Game.sharedSB.Length = 0;

					LbCommandName.text	= Localization.Get(LocKeys.Laboratory_ResearchStep3);

					SpBoardBG.spriteName = strBG_Off;

					LbTime.color = ResearchTimeColor_Normal;
					LbGetItemCount.color = ItemCountColor_Normal;

					BtCommand.normalSprite = BtnSprName_GetItem;

					if( GmResearchIngEffect.activeSelf == true )
						GmResearchIngEffect.SetActive(false);

					if( GmResearchGetItemEffect.activeSelf == false )
						GmResearchGetItemEffect.SetActive(true);
				}
				break;
			}

			// The activeSelf checks mean SetActive is called only when the buff panel's visibility
			// actually changes.
			if ( pItem.IsApplyBuff() == true )
			{
				if ( GmBuffInfo.activeSelf == false )
					GmBuffInfo.SetActive(true);
			}
			else
			{
				if ( GmBuffInfo.activeSelf == true )
					GmBuffInfo.SetActive(false);
			}

			// These are read after the switch so they match the effects the current state turned
			// on.
			isCullResearchIngEffect		= GmResearchIngEffect.activeSelf;
			isCullResearchGetItemEffect	= GmResearchGetItemEffect.activeSelf;
		}
	}

	/// <summary>
	/// Draws the Ready look with a zero time and the buff panel hidden, whatever the item's real
	/// state.
	/// </summary>
	private void RefreshItemData_Tutorial()
	{
		Lab_ResearchResCtrl.ResourceItem pItem = SingletonTemplate<Lab_ResearchResCtrl>.Instance.GetResourceItem(iRefIndex);
		if ( pItem != null )
		{
			RefreshGetItemCount(pItem);

			LbCostCount.color = new Color32(220, 137, 13, 255);

			BtCostInc.isEnabled = true;
			BtCostDec.isEnabled = true;

			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_TimeFormat), 0, 0, 0 );
			LbTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			LbCommandName.text	= Localization.Get(LocKeys.Laboratory_ResearchStep1);

			SpBoardBG.spriteName = strBG_On;

			LbTime.color = ResearchTimeColor_Normal;
			LbGetItemCount.color = ItemCountColor_Normal;				
			LbTime.color = ResearchTimeColor_Normal;

			BtCommand.normalSprite = BtnSprName_Ready;

			if( GmResearchIngEffect.activeSelf == true )
				GmResearchIngEffect.SetActive(false);

			if( GmResearchGetItemEffect.activeSelf == true )
				GmResearchGetItemEffect.SetActive(false);

			GmBuffInfo.SetActive(false);
		}
	}

	/// <summary>
	/// N0 adds digit grouping for the current culture; for example, 12500 shows as "x12,500" under
	/// an English culture.
	/// </summary>
	private void RefreshGetItemCount(Lab_ResearchResCtrl.ResourceItem InItem)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat("x{0:N0}", InItem.GetRealItemCount());
		LbGetItemCount.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		Utility.Game.sharedSB.AppendFormat("{0:N0}", InItem.iCostCount);
		LbCostCount.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}

	/// <summary>
	/// Called repeatedly. In Ready it redraws the counts only when the buff panel flips, because a
	/// buff changes the count shown. In Research it updates only the countdown. In any other state
	/// it redraws fully, but only on a state change.
	/// </summary>
	public void UpdateData()
	{
		Lab_ResearchResCtrl.ResourceItem pItem = SingletonTemplate<Lab_ResearchResCtrl>.Instance.GetResourceItem(iRefIndex);
		if ( pItem != null )
		{
			if ( pItem.eCurState == Lab_ResearchResCtrl.EState.Ready )
			{
				if ( pItem.IsApplyBuff() == true )
				{
					if (GmBuffInfo.activeSelf == false)
					{
						GmBuffInfo.SetActive(true);
						RefreshGetItemCount(pItem);	// MaxValue 가 변경되면 갱신한다.
					}
				}
				else
				{
					if (GmBuffInfo.activeSelf == true)
					{
						GmBuffInfo.SetActive(false);
						RefreshGetItemCount(pItem);	// MaxValue 가 변경되면 갱신한다.
					}
				}
			}
			else
			if ( pItem.eCurState == Lab_ResearchResCtrl.EState.Research )
			{
				UpdateResearchLeftTime(pItem);
			}
			else
			{
				if ( eOldState != pItem.eCurState )
					RefreshData();
			}

			eOldState = pItem.eCurState;
		}
	}

	/// <summary>
	/// During the tutorial, each call resets the end time to now plus the full research time, so
	/// the countdown stays at the full duration.
	/// </summary>
	void UpdateResearchLeftTime(Lab_ResearchResCtrl.ResourceItem InItem)
	{
		if (TutorialManager.isTutorial)
		{
			Lab_ResearchResCtrl.ResourceItem pItem = SingletonTemplate<Lab_ResearchResCtrl>.Instance.GetResourceItem(iRefIndex);
			if ( pItem != null )
			{
				int	iTotalMin		= pItem.GetTotalMin();
				int	iDispHour		= iTotalMin / 60;
				int	iDispMin		= iTotalMin % 60;

				InItem.dtEndTime = AccountInfo.ServerTime.AddHours(iDispHour);
				InItem.dtEndTime = InItem.dtEndTime.AddMinutes(iDispMin);
			}
		}

		// The label is written only while time remains; at zero or below it keeps its last text
		// until RefreshData runs. For example, 1 h 5 m 9 s shows as 01:05:09.
		System.TimeSpan	ts = InItem.dtEndTime.Subtract(AccountInfo.ServerTime);
		if( ts > System.TimeSpan.Zero )
		{
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
			LbTime.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;
		}
	}

	public void OnClickResearch()
	{
		// In the tutorial, a click always starts research, whatever state the item is in.
		if( TutorialManager.isTutorial )
		{
			SingletonTemplate<Lab_ResearchResCtrl>.Instance.DoResearchStart(iRefIndex);
			return;
		}

		Lab_ResearchResCtrl.ResourceItem pItem = SingletonTemplate<Lab_ResearchResCtrl>.Instance.GetResourceItem(iRefIndex);
		if ( pItem != null )
		{
			if ( pItem.eCurState == Lab_ResearchResCtrl.EState.Ready )
			{	// 연구 시작
				SingletonTemplate<Lab_ResearchResCtrl>.Instance.DoResearchStart(iRefIndex);
			}
			else
			if ( pItem.eCurState == Lab_ResearchResCtrl.EState.Research )
			{	// 연구 취소
				SingletonTemplate<Lab_ResearchResCtrl>.Instance.DoResearchCancel(iRefIndex);
			}
			else
			if ( pItem.eCurState == Lab_ResearchResCtrl.EState.GetItem )
			{	// 결과물
				SingletonTemplate<Lab_ResearchResCtrl>.Instance.DoGetItem(iRefIndex);
			}
		}
	}

	/// <summary>
	/// The increase and max buttons both call DoCharage, with true meaning charge the maximum;
	/// decrease calls DoReturn.
	/// </summary>
	public void OnClickInc()
	{
		SingletonTemplate<Lab_ResearchResCtrl>.Instance.DoCharage(iRefIndex, false);
	}

	public void OnClickDec()
	{
		SingletonTemplate<Lab_ResearchResCtrl>.Instance.DoReturn(iRefIndex);
	}

	public void OnClickMax()
	{
		SingletonTemplate<Lab_ResearchResCtrl>.Instance.DoCharage(iRefIndex, true);
	}

	#region CallByParent
	/// <summary>
	/// Changes only effects whose flag is set, so an effect that the current state turned off is
	/// never shown here.
	/// </summary>
	public void UpdateCullEffect(bool isVisible)
	{
		if ( isVisible == true )
		{
			if (isCullResearchIngEffect && GmResearchIngEffect.activeSelf == false)
				GmResearchIngEffect.SetActive(true);

			if (isCullResearchGetItemEffect && GmResearchGetItemEffect.activeSelf == false)
				GmResearchGetItemEffect.SetActive(true);
		}
		else
		{
			if (isCullResearchIngEffect && GmResearchIngEffect.activeSelf == true)
				GmResearchIngEffect.SetActive(false);

			if (isCullResearchGetItemEffect && GmResearchGetItemEffect.activeSelf == true)
				GmResearchGetItemEffect.SetActive(false);
		}
	}
	#endregion
}
