/*
 * Fills a raid reward row for one grade: the number followed by the localized grade word, plus
 * rank and description texts looked up by keys made from formatting LocKeys.RaidRewardRank and
 * LocKeys.RaidRewardDesc with the grade. GetPrefab_UIRaidReward loads the row prefab from the
 * UIGuild bundle.
 */
using UnityEngine;

public class UIRaidReward : MonoBehaviour
{
	public static readonly string prefab_UIRaidReward = "UIRaidReward";

	public UILabel LbGrade;
	public UILabel LbRank;
	public UILabel LbDesc;

	public void SetData(int Grade)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(Grade.ToString());
		Utility.Game.sharedSB.Append(Localization.Get(LocKeys.Grade));
		LbGrade.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(LocKeys.RaidRewardRank, Grade);
		LbRank.text = Localization.Get(Utility.Game.sharedSB.ToString());
		Utility.Game.sharedSB.Length = 0;

		Utility.Game.sharedSB.AppendFormat(LocKeys.RaidRewardDesc, Grade);
		LbDesc.text = Localization.Get(Utility.Game.sharedSB.ToString());
		Utility.Game.sharedSB.Length = 0;
	}

	public static Object GetPrefab_UIRaidReward()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_UIRaidReward, ResourceManager.StringKeys.ext, false);
	}
}
