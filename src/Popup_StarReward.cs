/*
 * Rebuilds the star reward rows from the stage star reward list each time the window opens and
 * after each successful claim, and shows the account's total star count. OpenWindow fills the list
 * before the base open and scrolls it back to the start.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewards for the stars collected on the story maps, one row per star threshold; a row's claim
/// sends the star reward request.
/// </summary>
public class Popup_StarReward : Singleton_AssetUI<Popup_StarReward>
{
	public UIGrid Grid;
	public UIScrollView Scroll;
	public UILabel LbMyStar;
	public UIButton BtClose;

	readonly List<UIStarRewardItem> rows = new List<UIStarRewardItem>();

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		UpdateList();
		Scroll.ResetPosition();
		base.OpenWindow(resultDele);
	}

	void UpdateList()
	{
		List<ResStarReward> list = Singleton<ResourceManager>.instance.GetStageStarRewardList();
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIWorldMap, typeof(UIStarRewardItem).Name);
		// Rows are pooled: new ones are added only when the list grows, and surplus rows are
		// hidden rather than destroyed.
		while (rows.Count < list.Count)
		{
			UIStarRewardItem row = NGUITools.AddChild(Grid.gameObject, prefab).GetComponent<UIStarRewardItem>();
			row.ClickDelegate = OnClickRecv;
			row.name = "UIStarRewardItem" + rows.Count;
			rows.Add(row);
		}
		for (int i = 0; i < rows.Count; ++i)
		{
			rows[i].cachedGameObject.SetActive(i < list.Count);
			if (i < list.Count) rows[i].SetData(list[i]);
		}
		LbMyStar.text = Singleton<AccountInfo>.instance.stage.GetAllStarCount().ToString();
		Grid.Reposition();
	}

	void OnClickRecv(int starCount)
	{
		// The clicked row supplies its star threshold, which is sent with the claim request.
		NetWork_StageStar_Reward packet = (NetWork_StageStar_Reward)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_STAGESTAR_REWARD, NetAck_Recv);
		packet.Send(starCount);
	}

	void NetAck_Recv(ErrorCode Code)
	{
		// A successful reply rebuilds the list so the rows and the star total reflect the claim.
		if (Code == ErrorCode.SUCCESS)
			UpdateList();
	}

	public void OnClickClose()
	{
		CloseWindow(true);
	}
}
