/*
 * Wraps a UIEquipmentFilter in a popup that keeps a single live instance. The instance property
 * reuses one already in the scene, or else instantiates the prefab from the UIItemCombine bundle
 * and calls Init, which opens the filter and builds its toggles. OpenPopup only shows the window,
 * and the search button is the only path here that writes the filter choices to PlayerPrefs before
 * closing with true.
 */
using UnityEngine;

public class Popup_EquipmentBox : SingletonUiInterface
{
	#region Static Factory Method

	protected static  Popup_EquipmentBox s_Instance = null;

	public static Popup_EquipmentBox instance{
		get{
			if( s_Instance == null ){
				s_Instance = FindObjectOfType( typeof(Popup_EquipmentBox) ) as Popup_EquipmentBox;
			}
			if( s_Instance == null ){
				GameObject prefab = ResourceManager.LoadData<GameObject>( AssetBundleNames.UIItemCombine, typeof(Popup_EquipmentBox).Name , ResourceManager.StringKeys.ext );

				GameObject tcb = GameObject.Instantiate( prefab ) as GameObject;				
				s_Instance = tcb.GetComponent( typeof(Popup_EquipmentBox) ) as Popup_EquipmentBox;
				s_Instance.Init();
			}
			return s_Instance;
		}
	}

	public void OnDestroy( ) {
		s_Instance = null;
	}

	/// <summary>
	/// A second copy that wakes while another is registered removes only this component, not its
	/// GameObject.
	/// </summary>
	protected virtual void	Awake()
	{
		if(s_Instance == null)
			s_Instance = this.cachedGameObject.GetComponent<Popup_EquipmentBox>() as Popup_EquipmentBox;
		else if(s_Instance != this)
			Destroy(this);						
	}
	
	#endregion
	#region Public Properties

	[SerializeField]
	private UIEquipmentFilter	EQFilter		= null;

	#endregion
	#region Public Methods

	public override void Init ()
	{
		base.Init ();

		EQFilter.OpenUI( null );
	}
	
	public void OpenPopup( ResultDelegate resultDele ){
		base.OpenWindow( resultDele );
	}
	#endregion
	#region Events
	public void OnClickClose()
	{
		CloseWindow( false );
	}

	public void OnClickSearch()
	{
		EQFilter.RecordEquipmentFilter();

		CloseWindow( true );
	}
	
	#endregion
}
