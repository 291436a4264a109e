/*
 * Opening requests equipment statistics of type 0 for the wiki's current hero group, sending 0
 * when the creature is unknown. On success, the account's list of item set and value pairs is
 * drawn into pooled bars, each filled relative to the largest value. The no-data marker shows when
 * the list is empty, and the optional refresh callback runs last.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Equipment tab of the hero analysis: which item sets players equip on the wiki's hero, loaded
/// from the server and drawn as bars.
/// </summary>
public class UIHeroWiki_Statistics : MonoBehaviour
{
	public const int EquipStatisticsType = 0;

	public UIGrid Grid;
	public GameObject GoNoData;

	EmptyDelegate refreshDele;
	readonly List<UIStatisticsGraphItem_ItemSet> bars = new List<UIStatisticsGraphItem_ItemSet>();

	public void Init(EmptyDelegate InRefreshDele)
	{
		refreshDele = InRefreshDele;
	}

	public void OpenUI()
	{
		gameObject.SetActive(true);
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(Singleton<WikiInfo>.instance.HeroIndex);
		NetWork_Statistics_Wiki packet = (NetWork_Statistics_Wiki)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_STATISTICS_WIKI, NetAck_Load);
		packet.Send(EquipStatisticsType, res != null ? res.GroupID : 0);
	}

	void NetAck_Load(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		List<KeyValuePair<int, double>> items = Singleton<AccountInfo>.instance.StatisticsEquipItems;
		// Because best starts at 0, an empty or all-zero list leaves every fill at 0 and never
		// divides by zero. For example, values 40 and 10 give fills of 1.0 and 0.25.
		double best = 0.0;
		for (int i = 0; i < items.Count; ++i)
			best = System.Math.Max(best, items[i].Value);
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng, typeof(UIStatisticsGraphItem_ItemSet).Name);
		while (bars.Count < items.Count)
			bars.Add(NGUITools.AddChild(Grid.gameObject, prefab).GetComponent<UIStatisticsGraphItem_ItemSet>());
		for (int i = 0; i < bars.Count; ++i)
		{
			bars[i].cachedGameObject.SetActive(i < items.Count);
			if (i >= items.Count) continue;
			// The first argument is a 1-based position in list order.
			bars[i].SetData(i + 1, items[i].Key, items[i].Value);
			bars[i].SetFillAmount(best > 0.0 ? (float)(items[i].Value / best) : 0f);
		}
		GoNoData.SetActive(items.Count == 0);
		Grid.Reposition();
		if (refreshDele != null) refreshDele();
	}

	public void CloseUI()
	{
		gameObject.SetActive(false);
	}
}
