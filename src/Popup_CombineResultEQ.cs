using UnityEngine;

/// <summary>
/// Popup showing the result of an equipment combine: item details, a success or excellent label,
/// and a star reveal sized to the item grade.
/// </summary>
public class Popup_CombineResultEQ : SingletonUiInterface
{
	#region Static Factory Method
	
	protected static  Popup_CombineResultEQ s_Instance = null;
	
	/// <summary>
	/// Reuses a scene instance if present; otherwise instantiates the prefab from the item-combine
	/// bundle and runs Init once.
	/// </summary>
	public static Popup_CombineResultEQ instance{
		get{
			if( s_Instance == null ){
				s_Instance = FindObjectOfType( typeof(Popup_CombineResultEQ) ) as Popup_CombineResultEQ;
			}
			if( s_Instance == null ){
				GameObject prefab = ResourceManager.LoadData<GameObject>( AssetBundleNames.UIItemCombine, typeof(Popup_CombineResultEQ).Name , ResourceManager.StringKeys.ext );
				
				GameObject tcb = GameObject.Instantiate( prefab ) as GameObject;				
				s_Instance = tcb.GetComponent( typeof(Popup_CombineResultEQ) ) as Popup_CombineResultEQ;
				s_Instance.Init();
			}
			return s_Instance;
		}
	}
	
	/// <summary>
	/// Clears the static reference so the next access finds or loads a fresh instance.
	/// </summary>
	public void OnDestroy( ) {
		s_Instance = null;
	}
	
	/// <summary>
	/// A second copy removes only this component, not its GameObject.
	/// </summary>
	protected virtual void	Awake()
	{
		if(s_Instance == null)
			s_Instance = this.cachedGameObject.GetComponent<Popup_CombineResultEQ>() as Popup_CombineResultEQ;
		else if(s_Instance != this)
			Destroy(this);						
	}
	
	#endregion
	#region Public Properties

	[SerializeField]
	private UILabel						LbItemName	= null;
	[SerializeField]
	private UILabel						LbEnchant	= null;
	[SerializeField]
	private UILabel						LbMainOption= null;
	[SerializeField]
	private UILabel						LbSetName	= null;
	[SerializeField]
	private UILabel						LbSetOption	= null;

	[SerializeField]
	private UIEquipments				item		= null;
	[SerializeField]
	private UIEquipBonusOptions			uiBonusOption = null;

	[SerializeField]
	private UILabel						LbResultSuccess	= null;
	[SerializeField]
	private UILabel						LbResultExcellent= null;

	[SerializeField]
	private GameObject					GmFXStarGroup	= null;
	[SerializeField]
	private UIAnimStar					uiAnimStarIcons	= null;
	[SerializeField]
	private GameObject[]				GmStarIcons		= null;
	[SerializeField]
	private UIGrid						StarGrid		= null;
	[SerializeField]
	private GameObject[]				GmDummyNodes	= null;
	[SerializeField]
	private UIGrid						DummyGrid		= null;

	[SerializeField]
	private GameObject					GmFXExcellent	= null;

	[HideInInspector]
	public EquipmentInfo				SelectedItem	= null;

	#endregion
	#region Public Methods
	/// <summary>
	/// Hides every star and dummy node; GmDummyNodes must be at least as long as GmStarIcons or the
	/// loop throws.
	/// </summary>
	public override void Init( )
	{
		base.Init();

		for( int i =0; i<GmStarIcons.Length; i++ )
		{
			if( GmStarIcons[i].activeSelf ) GmStarIcons[i].SetActive( false ) ;
			if( GmDummyNodes[i].activeSelf ) GmDummyNodes[i].SetActive( false );
		}

		if( GmFXStarGroup.activeSelf ) GmFXStarGroup.SetActive( false );

		if( GmFXExcellent.activeSelf ) GmFXExcellent.SetActive( false );
		
	}
	
	public void OpenPopup( EquipmentInfo eInfo , bool isExcellent, ResultDelegate resultDele= null)
	{
		SelectedItem = eInfo;

		// The window opens before its contents are filled, so labels and effects are set while it
		// is already open.
		base.OpenWindow( resultDele );

		// 인챈트 레벨 부분은 텍스트를 따로 만든다. 
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append( Utility.Game.stringPlus );
		Utility.Game.sharedSB.Append( eInfo.enchant.ToString() );
		LbEnchant.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		LbItemName.text 	= eInfo.name;
		LbItemName .color 	= Utility.ColorTable.GetItemEnchantColor( eInfo.enchant );

		// 도큐먼트 참고됨. 옵션별 스트링 작업에 대한 시트의 참고, 
		// MainOption, SubOption을 표시하는 부분, 전체 합해서 표시하는 부분, 따로 표시하는 부분이 있음. 
		// Localization에서는 Page단위별 처리와 조합에 대한 작업이 다르기 때문에 간단하게 할 수 없음.  유념하기.
		LbMainOption.text	= SelectedItem.GetMainOptionValueName() ;

		// 세트 옵션에 대한 다중인자 처리. 
		// SetOptionCount, Int_Option 1st, 2ed, 3rd 구성. 여유 슬롯을 열어두고, 확정된 값에 따라 구분.
		ResSetOption setRes = Singleton<ResourceManager>.instance.GetItemSet( eInfo.setNumber );
		LbSetName.text 		= setRes.SetName;
		LbSetOption.text 	= setRes.GetSetOptionDesc();

		item.SetData( eInfo );
		uiBonusOption.SetData( eInfo );

		// Only the matching label is switched on; the other is switched off so a reused popup
		// never shows both.
		if( isExcellent ){ LbResultExcellent.cachedGameObject.SetActive(true); LbResultSuccess.cachedGameObject.SetActive(false); }
		else			 { LbResultSuccess.cachedGameObject.SetActive  (true);	LbResultExcellent.cachedGameObject.SetActive(false); }

		if( !GmFXStarGroup.activeSelf) GmFXStarGroup.SetActive(true);

		if( GmFXExcellent.activeSelf != isExcellent ) GmFXExcellent.SetActive( isExcellent );

		// 별 갯수 마춰서 토글주기, l0l ;ㅡㅅ;
		ResetStarIcons( );
	}

	/// <summary>
	/// Grade is both a loop bound and an array index, so it must be between 1 and the length of
	/// GmStarIcons and GmDummyNodes.
	/// </summary>
	void ResetStarIcons(  )
	{ 
		uiAnimStarIcons.UpdateStarIcon( SelectedItem.grade );

		// Timing for the reveal is computed by UpdateStarIcon, so that call must come first.
		uiAnimStarIcons.DelayDrawStarIcon( );

		for( int i =0; i<GmStarIcons.Length; i++ )
		{
			bool on = i < SelectedItem.grade;
			if( GmStarIcons[i].activeSelf != on ) GmStarIcons[i].SetActive( on ) ;
			if( GmDummyNodes[i].activeSelf != on ) GmDummyNodes[i].SetActive( on );
		}

		//동적으로 그려지는 별갯수에 따른 갱신을 위해. 
		StarGrid.repositionNow = true;
		DummyGrid.repositionNow = true;
	}

	#endregion
	#region Events
	public void OnClickClose( )
	{
		CloseWindow( false );
	}
	#endregion
}
