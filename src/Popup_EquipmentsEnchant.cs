/*
 * Hosts an equipment's enchant panel and its spell panel, switching between them like tabs and
 * routing the shared confirm button to whichever panel is active. OpenPopup stores the caller's
 * callbacks and fills the equipment header through SetEquipData. It then restores the last tab
 * from PlayerPrefs and opens the window. Switching to the spell tab takes two steps:
 * OnClickSpellUI only asks SpellMng to prepare, and the switch finishes in OpenSpellResult, which
 * SpellMng calls through the OpenResult hook set in Init. Each completed switch writes the tab to
 * PlayerPrefs so the next open starts there. The instance property finds the popup in the scene or
 * loads it from the UISpell asset bundle.
 */
using UnityEngine;

public class Popup_EquipmentsEnchant : SingletonUiInterface {



	// UI
	[SerializeField]
	private UIEquipments_Enchant EnchantMng;
	[SerializeField]
	private UIEquipments_Spell SpellMng;

	public UILabel LbEquipName;
	public UIEquipments uiEquip;
	public UILabel LbNewMainOption;

	[SerializeField]
	private UIButton EnchantButton;
	[SerializeField]
	private UIButton SpellButton;

	public ButtonGoods MyGoods;

	public GameObject BtConfirm;
	public UILabel LbConfirm;

	[SerializeField]
	private UISprite Background;
	[SerializeField]
	private GameObject Fx_Success;

    [SerializeField]
    private GameObject Blocker;

    public GameObject GoRedDot;

	[SerializeField]
	private ButtonShowHelp BtHelp;

	// 변수
	protected static Popup_EquipmentsEnchant s_Instance;

	private enum eUIType
	{
		None = 0,
		Enchant = 1,
		SpellHouse,
	}

	private eUIType ui_type;

	private static readonly string EnchantPresses = "Sp_01";
	private static readonly string EnchantNormal = "Sp_02";
	private static readonly string SpellPresses = "Sp_03";
	private static readonly string SpellNormal = "Sp_04";
	private static readonly string EnchantBG = "Win_Hero_EnchantBG";
	private static readonly string SpellBG = "spell_BG";

	private EquipmentInfo eInfo;
	private IntDelegate eventCallback = null;

	private EmptyDelegate RefreshRedDotCallBack = null;

	public override void Init()
	{
		base.Init ();

		// Seeds the saved tab with 0, which OpenPopup reads as the enchant tab.
		if(!PlayerPrefs.HasKey(Utility.PrefKeys.EnchantPopupState))
			PlayerPrefs.SetInt(Utility.PrefKeys.EnchantPopupState, 0);


		// This hook must be in place before OnClickSpellUI runs, because that is the only way the
		// spell tab switch completes.
		SpellMng.OpenResult = OpenSpellResult;
	}

	public void OpenPopup(EquipmentInfo info, IntDelegate InCallback = null , EmptyDelegate InRefreshRedDotCallback = null)
	{
		eventCallback = InCallback;
		RefreshRedDotCallBack = InRefreshRedDotCallback;
		SetEquipData (info, false);

		Singleton<MusicManager>.instance.StopAllMusic ();
		Singleton<MusicManager>.instance.PlayMusic (Music.BGM_Stove_Enchant);

		// A nonzero saved tab restores the spell tab only outside the tutorial, and only if the
		// spell house content is also unlocked; otherwise the enchant tab opens.
		bool bSpelStateEnable = PlayerPrefs.GetInt(Utility.PrefKeys.EnchantPopupState) != 0 && !TutorialManager.isTutorial;

		if(bSpelStateEnable && Singleton<ResourceManager>.instance.CheckContentsUnlock(ResLockContents.eContents.UI_SPELL_HOUSE))
			OnClickSpellUI();
		else
			OnClickEnchantUI();

		SetActiveBlocker(false);

		// The red dot follows eInfo.IsCanEnchantBetterSpell() for the equipment just set.
		GoRedDot.SetActive(eInfo.IsCanEnchantBetterSpell());

		// This runs after the tab choice above, so it only hides the two tab buttons and leaves
		// the chosen panel open.
		if(Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.ITEM_SPELL))
		{
			EnchantButton.gameObject.SetActive(false);
			SpellButton.gameObject.SetActive(false);
		}

		OpenWindow();
	}

	/// <summary>
	/// Fills the header from info; with ChangedEquipInfo true it also plays the success effect and
	/// makes any open equipment info popups reload.
	/// </summary>
	public void SetEquipData(EquipmentInfo info, bool ChangedEquipInfo)
	{
		eInfo = info;
		LbEquipName.text = eInfo.name;
		uiEquip.SetData(eInfo);
		LbNewMainOption.text = eInfo.GetMainOptionValueName();
		LbNewMainOption.color = Utility.ColorTable.GetItemMainOptionColor(eInfo.isSeal);

		if(ChangedEquipInfo)
		{
			// Switching the effect off before switching it on restarts it when it is still
			// playing; SetActive(true) on an active object would do nothing.
			if(Fx_Success.activeInHierarchy)
				Fx_Success.SetActive(false);

			Fx_Success.SetActive(true);

			if(Popup_EquipmentsInfo.IsOpen)
				Singleton_AssetUI<Popup_EquipmentsInfo>.instance.ResetEquipmentInfo();

			if(Popup_EquipmentsSlotInfo.IsOpen)
				Singleton_AssetUI<Popup_EquipmentsSlotInfo>.instance.ResetEquipmentInfo();
		}
	}

	/// <summary>
	/// Closes the enchant panel and restores the lobby music before the base close; the caller's
	/// callback receives the fixed value 2.
	/// </summary>
	public override void CloseWindow (bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		EnchantMng.CloseUI ();

		Singleton<MusicManager>.instance.StopAllMusic ();
		Singleton<MusicManager>.instance.PlayLobbyBGM ();

		if(eventCallback != null)
			eventCallback(2); 


		base.CloseWindow (bConfirm, bMuteCloseSound, bLive);
	}

	/// <summary>
	/// Returns early when Enchant is already the current type, so a repeated call does not reopen
	/// the enchant panel or rewrite the saved tab.
	/// </summary>
	public void OnClickEnchantUI()
	{
		if(ui_type == eUIType.Enchant)
			return;

		ui_type = eUIType.Enchant;

		EnchantButton.normalSprite = EnchantPresses;
		SpellButton.normalSprite = SpellNormal;

		SpellMng.CloseUI();
		EnchantMng.OpenUI(eInfo);

		Background.spriteName = EnchantBG;

		LbConfirm.text = Localization.Get("DoEnchant");

		// Evaluates to help index 10201.
		BtHelp.HelpIndex = (int)(10200+1);

		// Saving 0 makes the next OpenPopup start on the enchant tab.
		PlayerPrefs.SetInt(Utility.PrefKeys.EnchantPopupState, 0);
    }

	/// <summary>
	/// Does not change ui_type; SpellMng.OpenPrepare is given RefreshRedDotDele, and the tab only
	/// switches if SpellMng later reports success to OpenSpellResult.
	/// </summary>
	public void OnClickSpellUI()
	{
		if(ui_type == eUIType.SpellHouse)
			return;


		// 눌렀다가 취소하면 탭이동이 이루어지고 있었으니,
		// 콜백이 있을 때만, 에초에  성공 여부를 알려 주고 끝내자

		SpellMng.OpenPrepare(eInfo, RefreshRedDotDele);
	}

	/// <summary>
	/// Recomputes this popup's red dot and then forwards the change to the opener's callback, if
	/// one was given.
	/// </summary>
	private void RefreshRedDotDele()
	{
		GoRedDot.SetActive(eInfo.IsCanEnchantBetterSpell());

		if (RefreshRedDotCallBack != null)
			RefreshRedDotCallBack();
	}

	/// <summary>
	/// On a false result nothing changes and the previous tab stays active; on true the enchant
	/// panel is closed and the spell panel, already prepared by SpellMng, stays visible.
	/// </summary>
	private void OpenSpellResult(bool bResult)
	{
		if(bResult == false)
			return;

		ui_type = eUIType.SpellHouse;

		EnchantButton.normalSprite = EnchantNormal;
		SpellButton.normalSprite = SpellPresses;

		EnchantMng.CloseUI();
		Background.spriteName = SpellBG;

		LbConfirm.text = Localization.Get("DoGrant");

		BtHelp.HelpIndex = (int)(12100);

		// Saving 1 makes the next OpenPopup try to restore the spell tab.
		PlayerPrefs.SetInt(Utility.PrefKeys.EnchantPopupState, 1);
	}

	public void OnClickCofirm()
	{
		// With ui_type None, neither case matches and the click does nothing.
		switch(ui_type)
		{
		case eUIType.Enchant:
			EnchantMng.OnClickEnchant();
			break;

		case eUIType.SpellHouse:
			SpellMng.OnClickSpellGrant();
			break;
		}
	}

	public void SetActiveBlocker(bool bActive)
	{
		Blocker.SetActive (bActive);
	}

	/// <summary>
	/// While another popup is on top, its local z is set to -300 on every frame whenever it differs
	/// from that value.
	/// </summary>
	void Update () {
		if(Singleton_PrefabUI_Count.TopPopup != null && Singleton_PrefabUI_Count.TopPopup != this)
		{
			float fLocal_Z = Singleton_PrefabUI_Count.TopPopup.cachedTransform.localPosition.z;

			if(fLocal_Z != -300.0f)
			{
				Vector3 LocalPos = Singleton_PrefabUI_Count.TopPopup.cachedTransform.localPosition;
				LocalPos.z = -300.0f;
				Singleton_PrefabUI_Count.TopPopup.cachedTransform.localPosition = LocalPos;
			}
		}
	}

	#region SINGLETON
	/// <summary>
	/// A found or newly loaded instance is cached; Init is called only for an instance loaded from
	/// the prefab.
	/// </summary>
	public static Popup_EquipmentsEnchant instance
	{
		get
		{
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(Popup_EquipmentsEnchant)) as Popup_EquipmentsEnchant;
			}
			
			if (s_Instance == null) {
				GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UISpell, typeof(Popup_EquipmentsEnchant).Name);
				
				GameObject go = Instantiate(prefab) as GameObject;
				
				s_Instance = go.GetComponent(typeof(Popup_EquipmentsEnchant)) as Popup_EquipmentsEnchant;
				
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}

	/// <summary>
	/// Clearing the cache lets the next access find or load a fresh popup.
	/// </summary>
	public void OnDestroy()
	{
		s_Instance = null;
	}

	/// <summary>
	/// The first instance registers itself; a later duplicate removes only this component, not its
	/// GameObject.
	/// </summary>
	protected virtual void Awake()
	{
		if (s_Instance == null) {
			s_Instance = this.gameObject.GetComponent<Popup_EquipmentsEnchant>();
		} else {
			if (this != s_Instance) {
				Destroy(this);
			}
		}
	}
	#endregion

}
