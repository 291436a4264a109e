/*
 * Shows one row of the hell rank list. SetData copies a TreasureHellRankInfo into the labels, hero
 * icon, rank mark and time, and keeps the close callback that the Visit button forwards to
 * Popup_VisitUser. Ranks 1 to 3 get their own colour and mark sprite; every other rank uses the
 * last colour and hides the mark.
 */
using UnityEngine;

public class UITreasureHellRankListItem : MonoBehaviour
{
	/// <summary>
	/// Indexed by rank minus one for ranks 1 to 3; index 3 covers any other rank, including 0 or
	/// negative ones.
	/// </summary>
	private static Color32[] RankNumColor = { new Color32(255, 216, 0, 255), 
											  new Color32(83, 205, 255, 255), 
											  new Color32(255, 28, 0, 255), 
											  new Color32(94, 64, 0, 255) };
	
	protected GameObject mGo;
	
	public UILabel	LbRankNum;
	public UISprite SpRankMark;
	public UIHeroInfo uiHeroInfo;
	public UILabel	LbName;
	public UILabel	LbGuildName;
	public UILabel	LbMapName;
	public UILabel	LbTime;
	public UIButton BtVisit;

	private TreasureHellRankInfo RankInfo;
	private ResultDelegate	CloseDele;
	
	//----------------------------------------------------------------------------------------------------
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			// Caches gameObject on first access.
			if(mGo == null)
				mGo = gameObject;
			return mGo;
		}
	}
	
	public void OnClick_Visit()
	{
		// Reads the RankInfo and CloseDele stored by the latest SetData.
		Popup_VisitUser.instance.OpenPopup(RankInfo.UserSeq, RankInfo.DbIndex, RankInfo.strNickName, RankInfo.iLevel,
				RankInfo.iHeroIndex, RankInfo.iHeroGrade, RankInfo.iHeroLevel, RankInfo.iHeroDeathKnightLevel,
				-1, -1, 0, 0, 0, CloseDele);
	}
	
	public void SetData(TreasureHellRankInfo Info, ResultDelegate closeDele)
	{
		RankInfo = Info;
		LbRankNum.text = RankInfo.iRank.ToString();

		if(RankInfo.iRank >= 1 && RankInfo.iRank <= 3)
		{
			LbRankNum.gradientBottom = RankNumColor[RankInfo.iRank-1];
		}
		else
		{
			LbRankNum.gradientBottom = RankNumColor[3];
		}
		
		bool isActiveRankMark = 1 <= RankInfo.iRank && RankInfo.iRank <= 3;
		// Toggles the mark only when its state differs.
		if(SpRankMark.cachedGameObject.activeSelf != isActiveRankMark)
			SpRankMark.cachedGameObject.SetActive(isActiveRankMark);
		
		if(isActiveRankMark)
		{
			// The rank is padded to two digits, so rank 2 gives ui_rank_02.
			SpRankMark.spriteName = Utility.Game.AppendForamtString("ui_rank_{0:D2}", RankInfo.iRank);
		}
			
		uiHeroInfo.SetData(RankInfo.iHeroIndex, RankInfo.iHeroLevel, RankInfo.iHeroDeathKnightLevel, RankInfo.iHeroGrade);
		LbName.text = Utility.Game.GetLvNameFormat(RankInfo.iLevel, RankInfo.strNickName);
		LbGuildName.text = RankInfo.strGuildName;
		LbMapName.text = Utility.Game.AppendForamtString (  Localization.Get(LocKeys.FloorNumber), RankInfo.iFloor);
		
		CloseDele = closeDele;
		if(RankInfo.lTime < 10000000000)// 제정신 아닌 기록 제외
		{
			// lTime is taken as milliseconds: 125000 becomes 125 seconds, passed as
			// GetTimeFormat(2, 5); integer division drops the leftover milliseconds.
			int ival = (int)(RankInfo.lTime / 1000);
			LbTime.text = Utility.Game.GetTimeFormat(ival / 60, ival % 60);
		}
		else
			LbTime.text = Utility.Game.stringBar.ToString();
		
		// Visit is disabled on the player's own row.
		bool CanVisit = RankInfo.UserSeq != Singleton<NetWorkObject>.instance.m_UserSeq;
		BtVisit.isEnabled = CanVisit;
	}
}
