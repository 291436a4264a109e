using UnityEngine;

/// <summary>
/// The shared message box: a title, a message and one (confirm) or two (confirm / cancel)
/// buttons; the result delegate gets true for confirm.
/// </summary>
public class PopupMessagebox : PopupMessageboxBase<PopupMessagebox>
{
}

/// <summary>
/// Body of every message box (PopupMessagebox and its variants). The buttons call OnClick_Confirm
/// and OnClick_Cancel; the back key or a tap outside calls OnClick_Close.
/// </summary>
public class PopupMessageboxBase<T> : Singleton_AssetUI<T> where T : PopupMessageboxBase<T>
{
	public UILabel LbTitle;
	public UILabel LbDesc;
	public UIButton BtConfirm;
	public UILabel LbConfirm;
	public UIButton BtCancel;
	public UILabel LbCancel;
	/// <summary>Cost line of the buy / consume boxes.</summary>
	public GameObject goCost;
	public UISprite SpCost;
	public UILabel LbCost;

	protected MessageBoxType boxType = MessageBoxType.MBT_Confirm;
	/// <summary>False: only the buttons close the box.</summary>
	protected bool bCanClose = true;
	protected eConsumeType costType = eConsumeType.None;
	protected int iCost = 0;

	public string Title { get { return LbTitle.text; } }
	public string Desc { get { return LbDesc.text; } }

	public override void Init()
	{
		base.Init();
		EventDelegate.Add(BtConfirm.onClick, OnClick_Confirm);
		EventDelegate.Add(BtCancel.onClick, OnClick_Cancel);
	}

	public void OpenPopup(MessageBoxType type, ResultDelegate dele, string title, string desc, string confirm = null, string cancel = null, bool bCanCloseOutside = true)
	{
		costType = eConsumeType.None;
		iCost = 0;
		Show(type, dele, title, desc, confirm, cancel, bCanCloseOutside);
	}

	protected void Show(MessageBoxType type, ResultDelegate dele, string title, string desc, string confirm, string cancel, bool bCanCloseOutside)
	{
		boxType = type;
		bCanClose = bCanCloseOutside;
		LbTitle.text = string.IsNullOrEmpty(title) ? Localization.Get(LocKeys.LOC_Notice) : title;
		LbDesc.text = desc ?? string.Empty;

		bool bYesNo = type == MessageBoxType.MBT_YesAndNo;
		LbConfirm.text = !string.IsNullOrEmpty(confirm) ? confirm : Localization.Get(bYesNo ? LocKeys.LOC_Yes : LocKeys.LOC_Confirm);
		LbCancel.text = !string.IsNullOrEmpty(cancel) ? cancel : Localization.Get(bYesNo ? LocKeys.LOC_No : "LOC_Cancel");
		BtCancel.cachedGameObject.SetActive(type != MessageBoxType.MBT_Confirm);

		if (goCost != null)
			goCost.SetActive(costType != eConsumeType.None);
		if (costType != eConsumeType.None)
		{
			SpCost.spriteName = Utility.Game.GetConsumeTypeOfSprite(costType);
			LbCost.text = Utility.Game.GetMoneyFormatString(iCost);
		}

		OpenWindow(dele);
	}

	/// <summary>A box with a price: confirming first checks that the account can pay.</summary>
	protected void ShowCost(eConsumeType type, int price, ResultDelegate dele, string title, string desc, string confirm, string cancel)
	{
		costType = type;
		iCost = price;
		Show(MessageBoxType.MBT_Both, dele, title, desc, confirm, cancel, true);
	}

	public virtual void OnClick_Confirm()
	{
		// A price the account cannot pay: CheckEnoughPrice tells the player, the box answers no.
		if (costType != eConsumeType.None && !Singleton<AccountInfo>.instance.CheckEnoughPrice(costType, iCost))
		{
			CloseWindow(false);
			return;
		}
		CloseWindow(true);
	}

	public virtual void OnClick_Cancel()
	{
		CloseWindow(false);
	}

	public void OnClick_Close()
	{
		if (!bCanClose)
			return;
		// A box with one button answers as its button does.
		CloseWindow(boxType == MessageBoxType.MBT_Confirm);
	}
}
