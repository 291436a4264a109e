/*
 * Tracks the player's live raid score against guild members' earlier raid scores. InitUI builds a
 * rank list and sorts it by rank, placing the player first among ties. It also records the
 * player's index and starting best score. Each SetScore call moves the player up one place when
 * the score passes the nonzero score just above, showing an overtaking popup. It flags a new
 * personal best the first time the starting score is exceeded, and refreshes the label giving the
 * gap to the next rank.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class UIBattleRaid_Score : MonoBehaviour
{
	public UILabel				LbRank;
	public UILabel				LbScore;
	public UILabel				LbTopUser;
	public GameObject			ScoreUpdate;
	public GameObject			OvertakingPopup;
	public UIHeroInfo			OvertakingHero;
	public UILabel				LbOvertakingDesc;

	/// <summary>
	/// Shared builder; each method clears it after reading it so the next format starts empty.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Position of the player's own entry in MemberRanks; displayed rank is this index + 1.
	/// </summary>
	private int									iMyRankIndex;
	private long								StartMyTopScore;
	private long								CurrentScore;
	/// <summary>
	/// These flags are set by SetScore and never cleared within this class.
	/// </summary>
	[HideInInspector] public bool				IsNewMyScore;
	[HideInInspector] public bool				IsNewRank;
	[HideInInspector] public int				iSavedMyrank;
	private List<UIGuildMember_Raid.SGuildMemberRaid> MemberRanks = new List<UIGuildMember_Raid.SGuildMemberRaid>();

	public static readonly string prefab_UIBattleRaid_Score = "UIBattleRaid_Score";
	
	void Awake()
	{
		ScoreUpdate.SetActive (false);
		OvertakingPopup.SetActive (false);
	}

	public void InitUI(List<UIGuildMember_Raid.SGuildMemberRaid> InListMembers)
	{
		MemberRanks.Clear();
		if (InListMembers != null)
		{
			for (int count = 0; count < InListMembers.Count; count++)
			{
				int TargetIndex = 0;
				for (; TargetIndex < MemberRanks.Count; TargetIndex++)
				{
					// A non-player member whose rank is already present is dropped, so each rank
					// keeps its first entry, while the player's entry is always added.
					if (InListMembers[count].iRank == MemberRanks[TargetIndex].iRank &&
							InListMembers[count].uid != Singleton<NetWorkObject>.instance.m_UserSeq)
						break;
				}
				if (TargetIndex >= MemberRanks.Count)
					MemberRanks.Add(InListMembers[count]);
			}
		}

		// Ascending by rank; on equal rank the player's entry sorts first.
		MemberRanks.Sort((UIGuildMember_Raid.SGuildMemberRaid first, UIGuildMember_Raid.SGuildMemberRaid second) =>
		{
			if (first.iRank < second.iRank)
				return -1;
			else if (first.iRank > second.iRank)
				return 1;
			else
			{
				if (first.uid == Singleton<NetWorkObject>.instance.m_UserSeq)
					return -1;
				else if (second.uid == Singleton<NetWorkObject>.instance.m_UserSeq)
					return 1;
			}
			return 0;
		});
		
		for(int i = 0; i < MemberRanks.Count; ++i)
		{
			if(MemberRanks[i].uid == Singleton<NetWorkObject>.instance.m_UserSeq ){
				iMyRankIndex = i;
				StartMyTopScore = MemberRanks[i].raidScore;
				break;
			}
		}
		SetRank(iMyRankIndex + 1);
		// Draws the initial score and rank labels from a score of zero.
		SetScore(0d);
		UpdateTopRanker();
	}

	public void SetScore(double Score)
	{
		// Convert.ToInt64 rounds to the nearest integer, with ties going to the even value, so 2.5
		// becomes 2.
		CurrentScore = System.Convert.ToInt64(Score);
		
		sb.AppendFormat( Localization.Get(LocKeys.ScoreFormat), CurrentScore );		//	"Score : {0}"
		LbScore.text = sb.ToString();
		sb.Length = 0;

		int OverTakingIndex = iMyRankIndex - 1;
		// Overtaking needs a member above, a nonzero score for that member, and a strictly higher
		// current score. For example, with [A 500, me 300], a score of 600 swaps the two entries
		// and sets the index to 0.
		if (OverTakingIndex >= 0 &&
			MemberRanks.Count > OverTakingIndex &&
			MemberRanks[OverTakingIndex].raidScore != 0 &&
			MemberRanks[OverTakingIndex].raidScore < CurrentScore)
		{
			UIGuildMember_Raid.SGuildMemberRaid TempUser = MemberRanks[OverTakingIndex];
			MemberRanks[OverTakingIndex] = MemberRanks[iMyRankIndex];
			MemberRanks[iMyRankIndex] = TempUser;
			iMyRankIndex = OverTakingIndex;
			EventOvertaking(OverTakingIndex);
			SetRank(iMyRankIndex + 1);

			IsNewRank = true;
		}

		// ScoreUpdate being active acts as a one-shot guard, so the pulse and IsNewMyScore fire
		// only the first time the starting best is beaten.
		if (ScoreUpdate.activeSelf == false && StartMyTopScore < CurrentScore)
		{
			ScoreUpdate.SetActive(true);
			TweenScale TempTween = TweenScale.Begin(LbScore.gameObject, 0.5f, new Vector3(0.82f, 0.82f, 1f));
			TempTween.style = UITweener.Style.PingPong;
			IsNewMyScore = true;
		}
		UpdateTopRanker();
	}

	private void SetRank(int iRank)
	{
		sb.AppendFormat(Localization.Get(LocKeys.RankFormat), iRank);			//"Myrank : {0}"
		LbRank.text = sb.ToString();
		sb.Length = 0;

		iSavedMyrank = iRank;
	}

	private void UpdateTopRanker()
	{
		// Gap to the member just above, clamped at 0; for example, 500 − 320 shows 180. When the
		// player is first, the label is emptied.
		int iTopRanker = iMyRankIndex - 1;
		if (iTopRanker >= 0 &&
			MemberRanks.Count > iTopRanker)
		{
			sb.AppendFormat(Localization.Get(LocKeys.RankFormat), iTopRanker + 1);			//	"{0}위"
			sb.Append(Utility.Game.stringSpace);
			sb.Append( MemberRanks[iTopRanker].name );
			sb.Append(Localization.Get(LocKeys.Till));	//" ~ 까지 "
			sb.Append(Utility.Game.stringSpace);
			sb.AppendFormat(Localization.Get(LocKeys.ScoreFormat), Mathf.Max(0, (MemberRanks[iTopRanker].raidScore - CurrentScore)));		//	"{0}점"
			LbTopUser.text = sb.ToString();
			sb.Length = 0;
		}
		else
			LbTopUser.text = string.Empty;
	}

	private void EventOvertaking(int TopRankerIndex)
	{
		// The popup appears only when the overtaken member is found in the guild member table.
		if (Singleton<AccountInfo>.instance.guild.members == null)
			return;
			
		long TopRankerUid = MemberRanks[TopRankerIndex].uid;
		if (Singleton<AccountInfo>.instance.guild.members.ContainsKey(TopRankerUid))
		{
			// Turning the popup off before turning it on re-enables it even if it is already
			// showing.
			OvertakingPopup.SetActive(false);
			OvertakingPopup.SetActive(true);
			SGuildMember TopRankerInfo = Singleton<AccountInfo>.instance.guild.members[TopRankerUid];
			OvertakingHero.SetData(TopRankerInfo.heroIndex, TopRankerInfo.heroLevel, TopRankerInfo.heroDeathKnightLevel, TopRankerInfo.heroGrade, false, false, true);

			sb.AppendFormat(Localization.Get(LocKeys.RankFormat), TopRankerIndex + 1);			//	"{0}위"
			sb.Append(Utility.Game.stringSpace);
			sb.Append( MemberRanks[TopRankerIndex].name );
			sb.Append("\n");
			sb.Append(Localization.Get(LocKeys.Overtaking));									//"추월했습니다!"
			LbOvertakingDesc.text = sb.ToString();
			sb.Length = 0;
		}
	}
	
	public static UnityEngine.Object GetPrefab_UIBattleRaid_Score()
	{
		return ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UIBattle, prefab_UIBattleRaid_Score, ResourceManager.StringKeys.ext, false );
	}
}
