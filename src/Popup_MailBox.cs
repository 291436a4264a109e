using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mail box: loads the account's mail from the server and lists it; each row claims its mail.
/// callbackClosed tells screens that mail may have changed what the account holds.
/// </summary>
public class Popup_MailBox : Singleton_AssetUI<Popup_MailBox>
{
	public static EmptyDelegate callbackClosed;

	public UIGrid Grid;
	public UIScrollView Scroll;
	public UILabel LbCount;
	public GameObject GoEmpty;

	readonly List<SMailBoxItem> mails = new List<SMailBoxItem>();
	readonly List<UIMailBoxItem> rows = new List<UIMailBoxItem>();
	long claimMailIndex;

	public void OpenMailBox()
	{
		mails.Clear();
		NetWork_LoadMessage packet = (NetWork_LoadMessage)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_MESSAGE, NetAck_LoadMessage);
		packet.Send(0, 0, mails);
	}

	void NetAck_LoadMessage(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		// Opened first: the rows start their expiry countdowns only when active.
		if (!cachedGameObject.activeSelf)
			OpenWindow();
		UpdateList();
	}

	void UpdateList()
	{
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UICommon, typeof(UIMailBoxItem).Name);
		while (rows.Count < mails.Count)
		{
			UIMailBoxItem row = NGUITools.AddChild(Grid.gameObject, prefab).GetComponent<UIMailBoxItem>();
			row.ClickDelegate = OnClickReceive;
			row.name = "Mail" + rows.Count;
			rows.Add(row);
		}
		for (int i = 0; i < rows.Count; ++i)
		{
			rows[i].cachedGameObject.SetActive(i < mails.Count);
			if (i < mails.Count) rows[i].SetMailData(mails[i]);
		}
		LbCount.text = mails.Count.ToString();
		GoEmpty.SetActive(mails.Count == 0);
		Grid.Reposition();
		Scroll.ResetPosition();
		if (MainLobbyController.mc != null) MainLobbyController.mc.UpdateHaveMailBox();
	}

	/// <summary>
	/// Claims a mail (itemIndex: the option chosen for a select-option or hero mail); once the reply
	/// is applied the mail leaves the list.
	/// </summary>
	public void OnClickReceive(long mailIndex, int itemIndex = 0)
	{
		claimMailIndex = mailIndex;
		NetWork_RecvMessage packet = (NetWork_RecvMessage)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_RECV_MESSAGE, NetAck_RecvMessage);
		packet.Send(mailIndex, itemIndex);
	}

	void NetAck_RecvMessage(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			return;
		}
		RemoveMailItem(claimMailIndex);
	}

	public void RemoveMailItem(long mailIndex)
	{
		mails.RemoveAll(m => m.iIndex == mailIndex);
		UpdateList();
	}

	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
		if (callbackClosed != null)
			callbackClosed();
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
