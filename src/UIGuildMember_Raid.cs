/*
 * Fills one row of the guild raid member list from an SGuildMemberRaid record: raid grade icon,
 * name, score with play count, and a rank number whose colour and bar sprite depend on the
 * position. GetPrefab_UIGuildMember_Raid loads the row prefab from the guild asset bundle.
 */
using UnityEngine;

/// <summary>
/// The UI guild member_ raid.
/// </summary>
public class UIGuildMember_Raid : MonoBehaviour 
{
	protected GameObject mGo;
	
	public static readonly string prefab_UIGuildMember_Raid = "UIGuildMember_Raid";
	
	[HideInInspector] public GameObject cachedGameObject{	get{ if(mGo == null) mGo = gameObject;	return mGo;	}}

	public UILabel LbRank;
	public UISprite SpRaidIcon;
	public UILabel LbRaidRank;
	public UILabel LbName;
	public UILabel LbScore;
	public UISprite SpRankLine;

	#region Classes For Data.
	public class SGuildMemberRaid
	{
		public int iRank;
		public long uid;
		public byte raidRank;
		public long raidScore;
		public byte raidPlayed;
		public string name;
	}
	#endregion

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="num">Number.</param>
	/// <param name="data">Data.</param>
	public void SetData(int num, SGuildMemberRaid data)
	{
		// raidRank is a byte, so the grade icon is hidden only for 0; any other value picks its
		// sprite through Utility.Game.GetRaidRankOfSprite.
		if (data.raidRank <= 0)
			SpRaidIcon.cachedGameObject.SetActive(false);
		else
		{
			SpRaidIcon.cachedGameObject.SetActive(true);
			SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite(data.raidRank);
			LbRaidRank.text = data.raidRank.ToString();
		}
		
		// sharedSB is shared UI-wide, so it is emptied before and after use; score 12345 with 2
		// plays gives "12,345" plus an NGUI colour tag and "(2/RaidJoinMax)", with the grouping
		// separator taken from the current culture.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(data.raidScore.ToString("n0"));
		Utility.Game.sharedSB.AppendFormat("  [97FFB6]({0}/{1})", data.raidPlayed, Singleton<ResourceManager>.instance.GetResGuildInfo().RaidJoinMax);
		LbScore.text = Utility.Game.sharedSB.ToString();	
		Utility.Game.sharedSB.Length = 0;
		
		LbName.text = data.name;
		LbRank.text = num.ToString();
		
		if (num == 1) LbRank.gradientBottom = new Color32(255, 216, 0, 255);
		else if (num == 2) LbRank.gradientBottom = new Color32(83, 205, 255, 255);
		else if (num == 3) LbRank.gradientBottom = new Color32(255, 28, 0, 255);
		else LbRank.gradientBottom = new Color32(94, 64, 0, 255);
		
		// D2 pads to two digits, so rank 3 selects sprite "ui_rank_03" and rank 12 "ui_rank_12";
		// the builder is empty here because it was cleared after the score text.
		Utility.Game.sharedSB.AppendFormat("ui_rank_{0:D2}", num);
		
		#region Rank LineBar Change.
		SpRankLine.spriteName = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		#endregion
	}

	public static Object GetPrefab_UIGuildMember_Raid()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIGuild, prefab_UIGuildMember_Raid, ResourceManager.StringKeys.ext, false);
	}
}
