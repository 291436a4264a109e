/*
 * Shows a popup for buying one more treasure shop slot with either gold or crystals and reports
 * the choice back through a callback. OpenUI fills the slot name and both prices from the shop
 * resource tables, stores the callback and selects gold. The gold and crystal buttons only move
 * the selection marker. Buy passes the selected currency to the callback as an int, Cancel passes
 * 0, and both then close the window.
 */
using UnityEngine;

public class Popup_TreasureShopSlot_Buy : SingletonUiInterface
{
	protected static Popup_TreasureShopSlot_Buy s_Instance = null;
	public UILabel LbSlotName_Gold;
	public UILabel LbPrice_Gold;
	public UILabel LbSlotName_Crystal;
	public UILabel LbPrice_Crystal;
	public UISprite SpGold;
	public UISprite SpCrystal;

	public UISprite SpSelectLine;

	private IntDelegate BuyDelegate;
	private eConsumeType eConsume;

	/// <summary>
	/// Returns the single shared popup; if none is in the scene, it instantiates the prefab from
	/// the shop asset bundle and runs Init once.
	/// </summary>
	public static Popup_TreasureShopSlot_Buy instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_TreasureShopSlot_Buy)) as Popup_TreasureShopSlot_Buy;
			}

			if (s_Instance == null)
			{
				GameObject obejct = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIShop,
																					typeof(Popup_TreasureShopSlot_Buy).Name,
																					ResourceManager.StringKeys.ext, false)) as GameObject;
				s_Instance = obejct.GetComponent(typeof(Popup_TreasureShopSlot_Buy)) as Popup_TreasureShopSlot_Buy;
				s_Instance.Init();
			}

			return s_Instance;
		}
	}

	public void OnDestroy()
	{
		s_Instance = null;
	}
    /// <summary>
    /// Registers the first instance as the shared one; a later duplicate destroys only this
    /// component, not its GameObject.
    /// </summary>
    protected virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_TreasureShopSlot_Buy>();
		}
		else if (s_Instance != this)
		{
			Destroy(this);
		}
	}
	public override void Init()
	{
		base.Init();

	}

	/// <summary>
	/// iSlot is a zero-based index into both expand-price arrays, while the label shows it
	/// one-based: iSlot 2 reads as slot 3 and uses price entry 2.
	/// </summary>
	public void OpenUI(int iSlot, IntDelegate BuyDele)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.NumSlot), iSlot + 1);
		LbSlotName_Gold.text = Utility.Game.sharedSB.ToString();
		LbSlotName_Crystal.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		LbPrice_Gold.text = Utility.Game.GetMoneyFormatString(Singleton<ResourceManager>.instance.GetResTreasureShop().iSlotExpand_Gold[iSlot]);
		LbPrice_Crystal.text = Utility.Game.GetMoneyFormatString(Singleton<ResourceManager>.instance.GetResTreasureShop().iSlotExpand_Crystal[iSlot]);

		BuyDelegate = BuyDele;

		// Every opening starts with gold selected, whatever the player chose last time.
		OnClick_Gold();

		OpenWindow(null);
	}

	public void OnClick_Gold()
	{
		eConsume = eConsumeType.Gold;
		UpdateSelectLine();
	}//! OnClick_Gold()

	public void OnClick_Crystal()
	{
		eConsume = eConsumeType.Crystal;
		UpdateSelectLine();
	}//! OnClick_Crystal()

	/// <summary>
	/// Reparents the selection line under the chosen currency sprite without keeping its world
	/// position, so it keeps the same local offset under either one.
	/// </summary>
	private void UpdateSelectLine()
	{
		Transform Parent = SpGold.cachedTransform;

		if(eConsume == eConsumeType.Crystal)
			Parent = SpCrystal.cachedTransform;

		SpSelectLine.cachedTransform.SetParent(Parent, false);
	}

	public void OnClick_Buy()
	{
		if (BuyDelegate != null)
			BuyDelegate((int)eConsume);

		CloseWindow(false, false, false);
	}

	public void OnClick_Cancel()
	{
		if (BuyDelegate != null)
			BuyDelegate(0);

		CloseWindow(false, false, false);
	}

}
