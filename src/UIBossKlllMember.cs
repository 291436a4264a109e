/*
 * Fills one boss-kill list row from an SBossKillInfo: the row number, how long ago the kill
 * happened, the arena league mark, an optional raid rank icon with its number, and the user name.
 * GetPrefab_UIBossKillMember loads the row prefab from the UIGuild bundle by
 * prefab_UIBossKillMember.
 */
using UnityEngine;

public class UIBossKlllMember : MonoBehaviour
{
	public struct SBossKillInfo
	{
		public string userName;

		public string makeTime;

		public byte arenaRank;

		public byte guildRank;
	}

	public static readonly string prefab_UIBossKillMember = "UIBossKillMember";

	public UILabel LbNumber;

	public UILabel LbTime;

	public UISprite SpArenaGrade;

	public UISprite SpRaidIcon;

	public UILabel LbRaidRank;

	public UILabel LbName;

	public void SetData(int Num, SBossKillInfo data)
	{
		base.gameObject.SetActive(true);
		LbNumber.text = Num.ToString();
		System.DateTime result;
		// If makeTime parses as a date, the label shows the time elapsed from it to
		// AccountInfo.ServerTime. Otherwise the raw string is shown as it is.
		if (System.DateTime.TryParse(data.makeTime, out result))
		{
			System.TimeSpan span = AccountInfo.ServerTime.Subtract(result);
			LbTime.text = Utility.Game.GetTimeFormatEx(span, false, Localization.Get(LocKeys.Previous));
		}
		else
		{
			LbTime.text = data.makeTime;
		}
		SpArenaGrade.spriteName = Utility.Game.GetArenaLeagueMarkSprite((ResArenaLeague.eLeague)data.arenaRank);
		// guildRank is a byte, so this test only matches 0. Zero hides the raid icon; any other
		// value picks the sprite for that rank and prints the number.
		if (data.guildRank <= 0)
		{
			SpRaidIcon.cachedGameObject.SetActive(false);
		}
		else
		{
			SpRaidIcon.cachedGameObject.SetActive(true);
			SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite(data.guildRank);
			LbRaidRank.text = data.guildRank.ToString();
		}
		LbName.text = data.userName;
	}

	public static Object GetPrefab_UIBossKillMember()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_UIBossKillMember, ResourceManager.StringKeys.ext, false);
	}
}
