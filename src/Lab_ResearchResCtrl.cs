using System;
using System.Collections.Generic;

/// <summary>
/// The laboratory's resource research: one row per research item. Keys are put into a row in
/// steps of its CostKey (up to MaxCostKey); each step makes GetCount items in CostMinute minutes.
/// Starting, cancelling and collecting go through the server; only the reply changes a row.
/// </summary>
public class Lab_ResearchResCtrl : SingletonTemplate<Lab_ResearchResCtrl>
{
	// Ready is 0: a tutorial row is always drawn as Ready. None is the lab with nothing running.
	public enum EState { Ready = 0, Research, GetItem, Completed, None }

	public class ResourceItem
	{
		public ResReserachItem resResearchItem;
		public ResItem resItem;
		public int iCostCount;
		public EState eCurState = EState.Ready;
		public DateTime dtEndTime = DateTime.MinValue;

		int iSteps { get { return resResearchItem.CostKey > 0 ? iCostCount / resResearchItem.CostKey : 0; } }
		public int iGetItemCount { get { return iSteps * resResearchItem.GetCount; } }
		public int GetTotalMin() { return iSteps * resResearchItem.CostMinute; }

		float BuffValue()
		{
			ResGlobalBuff.eClass buff = ResGlobalBuff.eClass.None;
			if (resItem.Type == ResItem.eType.Gold) buff = ResGlobalBuff.eClass.Goldget_up;
			else if (resItem.Type == ResItem.eType.EXPDrug) buff = ResGlobalBuff.eClass.Heroexp_up;
			return buff == ResGlobalBuff.eClass.None ? 0f : Singleton<AccountInfo>.instance.GlobalBuff.GetBuffValue(buff);
		}
		public bool IsApplyBuff() { return BuffValue() > 0f; }
		public int GetRealItemCount() { return (int)(iGetItemCount * (1f + BuffValue())); }
	}

	List<ResourceItem> ListResourceItem = new List<ResourceItem>();

	public EmptyDelegate OnLoadData;
	public EmptyDelegate OnCanGetItem;
	public EmptyDelegate OnRefreshAllData;
	public IntDelegate OnRefreshData;

	public ResourceItem GetResourceItem(int index)
	{
		return (index >= 0 && index < ListResourceItem.Count) ? ListResourceItem[index] : null;
	}

	public int GetResourceItemCount() { return ListResourceItem.Count; }

	/// <summary>Keys not yet put into a row that waits to start.</summary>
	public int GetRemainKey()
	{
		int remain = Singleton<AccountInfo>.instance.account.GameKey;
		foreach (ResourceItem item in ListResourceItem)
			if (item.eCurState == EState.Ready)
				remain -= item.iCostCount;
		return remain;
	}

	/// <summary>Keys put into rows that have not started go back.</summary>
	public void ResetAllResourceItem()
	{
		foreach (ResourceItem item in ListResourceItem)
			if (item.eCurState == EState.Ready)
				item.iCostCount = 0;
	}

	/// <summary>Completed when anything waits to be collected, Research while anything runs, else None.</summary>
	public EState CalcResearchState()
	{
		EState state = EState.None;
		foreach (ResourceItem item in ListResourceItem)
		{
			if (item.eCurState == EState.GetItem) return EState.Completed;
			if (item.eCurState == EState.Research) state = EState.Research;
		}
		return state;
	}

	/// <summary>The soonest end of the running researches, for the lobby alarm.</summary>
	public void CalcRecentlyResearchTime()
	{
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.dtSoonEndResearchTime = DateTime.MaxValue;
		DateTime soonest = DateTime.MaxValue;
		foreach (ResourceItem item in ListResourceItem)
			if (item.eCurState == EState.Research && item.dtEndTime < soonest)
				soonest = item.dtEndTime;
		account.DTRecentlyResearchTime = soonest;
		account.dtSoonEndResearchTime = soonest;
	}

	public void ReqLoadData()
	{
		NetWork_Resource_Research_Load packet = (NetWork_Resource_Research_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_RESOURCE_RESEARCH, NetLoadData);
		packet.Send();
	}

	void NetLoadData(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
			return;

		NetWork_Resource_Research_Load packet = (NetWork_Resource_Research_Load)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_RESOURCE_RESEARCH, null);
		ListResourceItem.Clear();
		if (NetDataManager.ListResearchItem != null)
		{
			foreach (ResReserachItem res in NetDataManager.ListResearchItem)
			{
				ResourceItem item = new ResourceItem();
				item.resResearchItem = res;
				item.resItem = Singleton<ResourceManager>.instance.GetResItem(res.itemIndex);
				if (item.resItem == null)
					continue;
				NetWork_Resource_Research_Load.ResearchState state = packet.ListResearchState.Find(s => s.itemIndex == res.itemIndex);
				if (state != null)
				{
					item.iCostCount = state.costKey;
					item.dtEndTime = state.dtEndTime;
					item.eCurState = state.dtEndTime <= AccountInfo.ServerTime ? EState.GetItem : EState.Research;
				}
				ListResourceItem.Add(item);
			}
		}
		CalcRecentlyResearchTime();

		if (OnLoadData != null)
			OnLoadData();
	}

	/// <summary>Runs researches whose end has come into the collect state.</summary>
	public void Update()
	{
		bool bCanGet = false;
		for (int i = 0; i < ListResourceItem.Count; ++i)
		{
			ResourceItem item = ListResourceItem[i];
			if (item.eCurState != EState.Research || item.dtEndTime > AccountInfo.ServerTime || TutorialManager.isTutorial)
				continue;
			item.eCurState = EState.GetItem;
			bCanGet = true;
			if (OnRefreshData != null)
				OnRefreshData(i);
		}
		if (bCanGet && OnCanGetItem != null)
			OnCanGetItem();
	}

	/// <summary>Puts one step of keys (or as many as fit, with bMax) into a waiting row.</summary>
	public void DoCharage(int index, bool bMax)
	{
		ResourceItem item = GetResourceItem(index);
		if (item == null || item.eCurState != EState.Ready || item.resResearchItem.CostKey <= 0)
			return;
		int step = item.resResearchItem.CostKey;
		bool bChanged = false;
		do
		{
			if (item.iCostCount + step > item.resResearchItem.MaxCostKey)
				break;
			if (!TutorialManager.isTutorial && GetRemainKey() < step)
				break;
			item.iCostCount += step;
			bChanged = true;
		} while (bMax);
		if (bChanged && OnRefreshData != null)
			OnRefreshData(index);
	}

	/// <summary>Takes one step of keys back out of a waiting row.</summary>
	public void DoReturn(int index)
	{
		ResourceItem item = GetResourceItem(index);
		if (item == null || item.eCurState != EState.Ready || item.iCostCount <= 0)
			return;
		item.iCostCount = Math.Max(0, item.iCostCount - item.resResearchItem.CostKey);
		if (OnRefreshData != null)
			OnRefreshData(index);
	}

	int iReqIndex = -1;

	public void DoResearchStart(int index)
	{
		ResourceItem item = GetResourceItem(index);
		if (item == null)
			return;
		// The tutorial runs without the server: the row starts at once for its full time.
		if (TutorialManager.isTutorial)
		{
			item.eCurState = EState.Research;
			item.dtEndTime = AccountInfo.ServerTime.AddMinutes(item.GetTotalMin());
			RefreshAll();
			return;
		}
		if (item.iGetItemCount <= 0)
			return;
		iReqIndex = index;
		NetWork_Resource_Research_Start packet = (NetWork_Resource_Research_Start)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_START, NetResearchStart);
		packet.Send(item.resResearchItem.itemIndex, item.iCostCount);
	}

	void NetResearchStart(ErrorCode Code)
	{
		ResourceItem item = GetResourceItem(iReqIndex);
		if (Code != ErrorCode.SUCCESS || item == null)
			return;
		NetWork_Resource_Research_Start packet = (NetWork_Resource_Research_Start)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_START, null);
		item.eCurState = EState.Research;
		item.dtEndTime = packet.dtEndTime;
		RefreshAll();
	}

	public void DoResearchCancel(int index)
	{
		ResourceItem item = GetResourceItem(index);
		if (item == null || item.eCurState != EState.Research)
			return;
		iReqIndex = index;
		NetWork_Resource_Research_Cancel packet = (NetWork_Resource_Research_Cancel)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_CANCEL, NetResearchEnd);
		packet.Send(item.resResearchItem.itemIndex);
	}

	public void DoGetItem(int index)
	{
		ResourceItem item = GetResourceItem(index);
		if (item == null || item.eCurState != EState.GetItem)
			return;
		iReqIndex = index;
		NetWork_Resource_Research_Reward packet = (NetWork_Resource_Research_Reward)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_RESOURCE_RESEARCH_REWARD, NetResearchEnd);
		packet.Send(item.resResearchItem.itemIndex);
	}

	// A cancelled or collected row is empty and waits again.
	void NetResearchEnd(ErrorCode Code)
	{
		ResourceItem item = GetResourceItem(iReqIndex);
		if (Code != ErrorCode.SUCCESS || item == null)
			return;
		item.eCurState = EState.Ready;
		item.iCostCount = 0;
		item.dtEndTime = DateTime.MinValue;
		RefreshAll();
	}

	void RefreshAll()
	{
		CalcRecentlyResearchTime();
		if (OnRefreshAllData != null)
			OnRefreshAllData();
		if (OnCanGetItem != null)
			OnCanGetItem();
	}
}
