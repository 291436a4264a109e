/*
 * Shows and edits one material slot of a hero combine. Init binds the slot to a shared
 * HeroCombineChecker and a 1-based slot number, and every read and write goes through that checker
 * with that number. RefreshData turns the slot's state into label text, button and background
 * sprites, gradient colours and overlay sprites. OnClickModify opens a hero-selection popup, and a
 * chosen hero is written back to the checker, the slot is redrawn, and OnRefreshDataCallback is
 * raised for the owner.
 */
using UnityEngine;

public class UIHeroCombineItem : MonoBehaviour
{
    /// <summary>
    /// The owner hooks this callback to re-check its combine button whenever this slot's hero
    /// changes.
    /// </summary>
    public delegate void RefreshDataCallback();

    /// <summary>
    /// One sprite per state. HoldHero and HoldItem share the red sprite, and the sprite is used for
    /// both the button and the state background.
    /// </summary>
    private static readonly string ButtonSpriteName_NoUniqueHero = "ui_button_03_brown";
    private static readonly string ButtonSpriteName_NoExistHero = "ui_button_03_gray";
    private static readonly string ButtonSpriteName_NoGrowHero = "ui_button_03_green";
    private static readonly string ButtonSpriteName_UsableExistHero = "ui_button_03_blue";
    private static readonly string ButtonSpriteName_HoldHero = "ui_button_03_red";

    /// <summary>
    /// Channels are given as 0–255 values divided by 255; for example 217/255 ≈ 0.851. The Disable
    /// colours are used only for NoExistHero.
    /// </summary>
    private static readonly Color FontTopColor_Normal = new Color(255.0f/255.0f, 217.0f/255.0f, 159.0f/255.0f);
    private static readonly Color FontBottomColor_Normal = new Color(182.0f/255.0f, 134.0f/255.0f, 93.0f/255.0f);

    private static readonly Color FontTopColor_Disable = new Color(160.0f/255.0f, 160.0f/255.0f, 161.0f/255.0f);
    private static readonly Color FontBottomColor_Disable = new Color(90.0f/255.0f, 91.0f/255.0f, 91.0f/255.0f);
    
    
	protected GameObject mGo = null;
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		get {
            if (mGo == null) mGo = gameObject;
            return mGo;
		}
	}

    [HideInInspector]
    public RefreshDataCallback OnRefreshDataCallback = null;

    public UIHeroInfo uiHeroIcon = null;
    public UILabel LbState = null;
    public UIButton BtModify = null;
	
	public UISprite SpStateBG = null;
	public UISprite SpDisable = null;
	public UISprite SpSelected = null;
	public UISprite SpCanSelect = null;

    private HeroCombineChecker mHeroCombineChecker = null;
    /// <summary>
    /// The 1-based checker slot; Clear sets it to -1.
    /// </summary>
    private int iSlotNum = 0;
	
	
	public void Init(int InSlotNum, HeroCombineChecker InHeroCombineChecker)
	{
		mHeroCombineChecker = InHeroCombineChecker;
        iSlotNum = InSlotNum;
	}

	/// <summary>
	/// Unbinds the slot. Init must run again before RefreshData or any click handler, since they
	/// all read through the checker.
	/// </summary>
	public void Clear()
	{
		mHeroCombineChecker = null;
        iSlotNum = -1;
	}
	
	/// <summary>
	/// The icon uses the assigned hero's own index, level and grade, or else the required hero
	/// taken from the condition. All overlays are turned off and the label is set to the normal
	/// colours first, so each state case only switches on what it needs.
	/// </summary>
	public void RefreshData()
	{
        HeroCombineChecker.MaterialHero? refMaterialHero = null;
        mHeroCombineChecker.GetMaterialHero(iSlotNum, out refMaterialHero);

        if (refMaterialHero.Value.hInfo != null)
		{
            uiHeroIcon.SetData(refMaterialHero.Value.hInfo.heroIndex, refMaterialHero.Value.hInfo.level, 0, refMaterialHero.Value.hInfo.grade, false, false, true);
        }
        else
		{
            int iHeroIndex = HeroInfo.GetHeroIndex(refMaterialHero.Value.Condition.GroupIndex, refMaterialHero.Value.Condition.Awaken);
            uiHeroIcon.SetData(iHeroIndex, (int)refMaterialHero.Value.Condition.Level, 0, (int)refMaterialHero.Value.Condition.Grade, false, false, true);
        }
		
		if(!BtModify.cachedGameObject.activeSelf)
			BtModify.cachedGameObject.SetActive(true);
		
		if(SpDisable.cachedGameObject.activeSelf)
			SpDisable.cachedGameObject.SetActive(false);
		if(SpSelected.cachedGameObject.activeSelf)
			SpSelected.cachedGameObject.SetActive(false);
		if(SpCanSelect.cachedGameObject.activeSelf)
			SpCanSelect.cachedGameObject.SetActive(false);

        LbState.gradientTop = FontTopColor_Normal;
        LbState.gradientBottom = FontBottomColor_Normal;
		switch( refMaterialHero.Value.State )
		{
		case HeroCombineChecker.EMaterialState.HoldHero:
		case HeroCombineChecker.EMaterialState.HoldItem:
			LbState.text = Localization.Get(LocKeys.HeroCombine_HoldHero);
			BtModify.normalSprite = ButtonSpriteName_HoldHero;
            SpStateBG.spriteName = ButtonSpriteName_HoldHero;
			break;
		case HeroCombineChecker.EMaterialState.NoExistHero:
			LbState.text = Localization.Get(LocKeys.HeroCombine_NoExistHero);
			
			SpDisable.cachedGameObject.SetActive(true);
            LbState.gradientTop = FontTopColor_Disable;
            LbState.gradientBottom = FontBottomColor_Disable;
			
			BtModify.normalSprite = ButtonSpriteName_NoExistHero;
            SpStateBG.spriteName = ButtonSpriteName_NoExistHero;
			break;
		case HeroCombineChecker.EMaterialState.NoGrowHero:
			LbState.text = Localization.Get(LocKeys.HeroCombine_NoGrowHero);
			
			BtModify.normalSprite = ButtonSpriteName_NoGrowHero;
            SpStateBG.spriteName = ButtonSpriteName_NoGrowHero;
			break;
        case HeroCombineChecker.EMaterialState.NoUniqueHero:
        case HeroCombineChecker.EMaterialState.UsableExistHero:
            // These two states share a branch, and the look depends on whether a hero is assigned.
            // An assigned hero gets the blue usable look with SpSelected; an empty slot gets the
            // brown look with SpCanSelect.
            if (refMaterialHero.Value.hInfo != null)
			{
				LbState.text = Localization.Get(LocKeys.HeroCobmine_UsableExistHero);
                BtModify.normalSprite = ButtonSpriteName_UsableExistHero;
                SpStateBG.spriteName = ButtonSpriteName_UsableExistHero;
				SpSelected.cachedGameObject.SetActive(true);
            }
            else
			{
				LbState.text = Localization.Get(LocKeys.HeroCombine_NoUniqueHero);
                BtModify.normalSprite = ButtonSpriteName_NoUniqueHero;
                SpStateBG.spriteName = ButtonSpriteName_NoUniqueHero;
				SpCanSelect.cachedGameObject.SetActive(true);
            }
            break;
        // Any other state hides the modify button and shows SpSelected.
        default:
			BtModify.cachedGameObject.SetActive(false);
			SpSelected.cachedGameObject.SetActive(true);
            break;
        }
	}
	
	/// <summary>
	/// NoGrowHero opens the popup with only the candidate list and no callbacks. The four
	/// selectable states register the check and completion callbacks and pass the current hero.
	/// NoExistHero does nothing.
	/// </summary>
	public void OnClickModify()
	{
        HeroCombineChecker.MaterialHero? refMaterialHero = null;
        mHeroCombineChecker.GetMaterialHero(iSlotNum, out refMaterialHero);

		if(refMaterialHero.Value.State == HeroCombineChecker.EMaterialState.NoGrowHero)
        {
            Popup_UniqueHeroSelect.instance.OpenUI(refMaterialHero.Value.SubHeroes, false, null);
        }
        else if( refMaterialHero.Value.State == HeroCombineChecker.EMaterialState.NoUniqueHero ||
		         refMaterialHero.Value.State == HeroCombineChecker.EMaterialState.UsableExistHero ||
		         refMaterialHero.Value.State == HeroCombineChecker.EMaterialState.HoldHero ||
		         refMaterialHero.Value.State == HeroCombineChecker.EMaterialState.HoldItem)
        {
            Popup_UniqueHeroSelect.instance.OnSelectCompleteHero = OnCallbackSelectComplete;
			Popup_UniqueHeroSelect.instance.OnCheckBetterHero = OnCallbackCheckBetterHero;
            Popup_UniqueHeroSelect.instance.OnCheckUsableHero = OnCallbackCheckUsableHero;
            Popup_UniqueHeroSelect.instance.OpenUI( refMaterialHero.Value.SubHeroes, refMaterialHero.Value.hInfo, false, CallbackUniqueSelect );
        }
	}

    /// <summary>
    /// On a false result, re-applies the slot's current hero through OnCallbackSelectComplete so
    /// that the slot and its owner refresh. An empty slot is left as it is.
    /// </summary>
    void CallbackUniqueSelect(bool bResult)
    {
        if(!bResult)
        {
            HeroCombineChecker.MaterialHero? refMaterialHero = null;
            mHeroCombineChecker.GetMaterialHero(iSlotNum, out refMaterialHero);
            if (refMaterialHero.Value.hInfo != null)
            {
                OnCallbackSelectComplete(refMaterialHero.Value.hInfo);
            }
        }
    }

    void OnCallbackSelectComplete(HeroInfo hInfo)
	{
        // The checker is written first because RefreshData and the owner's callback both read from
        // it.
        mHeroCombineChecker.SetMaterialHero(iSlotNum, hInfo);

        RefreshData();

        if (OnRefreshDataCallback != null)
            OnRefreshDataCallback();
	}

	private bool OnCallbackCheckUsableHero(HeroInfo hInfo)
	{
		HeroCombineChecker.MaterialHero? refMaterialHero = null;
		mHeroCombineChecker.GetMaterialHero(iSlotNum, out refMaterialHero);

		// The popup may offer a hero only if it meets this slot's condition.
		if(mHeroCombineChecker.CheckHeroMaterial(hInfo, refMaterialHero.Value.Condition))
		{
			return true;
		}

		return false;
	}

	bool OnCallbackCheckBetterHero(HeroInfo hInfo)
	{
		HeroCombineChecker.MaterialHero? refMaterialHero = null;
		mHeroCombineChecker.GetMaterialHero(iSlotNum, out refMaterialHero);

        // A hero better than the condition needs is not taken directly: this returns false and
        // opens a confirm popup, whose answer goes to the popup's OnCallbackSelectHero. Any other
        // hero returns true.
        if (mHeroCombineChecker.CheckBetterHeroMaterial(hInfo, refMaterialHero.Value.Condition))
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, Popup_UniqueHeroSelect.instance.OnCallbackSelectHero, Localization.Get(LocKeys.LOC_Notice), Localization.Get(LocKeys.HeroCobmine_SelectBetterHero));
            return false;
        }

		return true;
	}
	

}
