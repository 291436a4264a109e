/*
 * Draws one block of the arena cup tournament bracket. TournamentUserInfo holds each player's
 * group, match numbers, trophy points and last round reached, with comparers for ordering players.
 * When enabled, UITournamentItem fetches the players for its round and group from ArenaCupDatas
 * and sorts them into slots. Each slot is coloured by the player's round-of-16 group or as
 * eliminated, and the local player's slot is marked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TournamentUserInfo
{
	public long uid;

	public string userName;

	public int iRoundOf16GroupNum;

	public int iQuarterFinalsMatchNum;

	public int iSemiFinalsMatchNum;

	public int iTrophyPoint;

	public ArenaCupInfo.ERoundState lastRound;

	/// <summary>
	/// Orders by trophy points descending, then group ascending, then name. A player with 30 points
	/// comes before one with 20; with equal points, group 1 comes before group 2.
	/// </summary>
	public static int CompareTrophyPoint(TournamentUserInfo lhs, TournamentUserInfo rhs)
	{
		if (lhs.iTrophyPoint > rhs.iTrophyPoint)
		{
			return -1;
		}
		if (lhs.iTrophyPoint < rhs.iTrophyPoint)
		{
			return 1;
		}
		if (lhs.iRoundOf16GroupNum < rhs.iRoundOf16GroupNum)
		{
			return -1;
		}
		if (lhs.iRoundOf16GroupNum > rhs.iRoundOf16GroupNum)
		{
			return 1;
		}
		return string.Compare(lhs.userName, rhs.userName);
	}

	/// <summary>
	/// Orders by quarter-final match number ascending, then group, then name.
	/// </summary>
	public static int CompareQuarterFinalsMatchNum(TournamentUserInfo lhs, TournamentUserInfo rhs)
	{
		if (lhs.iQuarterFinalsMatchNum < rhs.iQuarterFinalsMatchNum)
		{
			return -1;
		}
		if (lhs.iQuarterFinalsMatchNum > rhs.iQuarterFinalsMatchNum)
		{
			return 1;
		}
		if (lhs.iRoundOf16GroupNum < rhs.iRoundOf16GroupNum)
		{
			return -1;
		}
		if (lhs.iRoundOf16GroupNum > rhs.iRoundOf16GroupNum)
		{
			return 1;
		}
		return string.Compare(lhs.userName, rhs.userName);
	}

	/// <summary>
	/// Uses the same tie-breaks as the quarter-final comparer, keyed on the semi-final match
	/// number.
	/// </summary>
	public static int CompareSemiFinalsMatchNum(TournamentUserInfo lhs, TournamentUserInfo rhs)
	{
		if (lhs.iSemiFinalsMatchNum < rhs.iSemiFinalsMatchNum)
		{
			return -1;
		}
		if (lhs.iSemiFinalsMatchNum > rhs.iSemiFinalsMatchNum)
		{
			return 1;
		}
		if (lhs.iRoundOf16GroupNum < rhs.iRoundOf16GroupNum)
		{
			return -1;
		}
		if (lhs.iRoundOf16GroupNum > rhs.iRoundOf16GroupNum)
		{
			return 1;
		}
		return string.Compare(lhs.userName, rhs.userName);
	}
}
public class UITournamentItem : MonoBehaviour
{
	[SerializeField]
	private ArenaCupInfo.ERoundState Round;

	[SerializeField]
	private int GroupNumber;

	[SerializeField]
	private UISprite[] SpBG;

	[SerializeField]
	private UILabel[] LbName;

	[SerializeField]
	private GameObject[] Failed;

	[SerializeField]
	private UISprite SpLineMark;

	[SerializeField]
	private UIArenaCup_Battle uiBattle;

	/// <summary>
	/// Entries 0 to 3 colour groups 1 to 4 (indexed as group minus one), and the last entry is used
	/// for eliminated players.
	/// </summary>
	private static readonly Color32[] groupColors = new Color32[5]
	{
		new Color32(109, 207, 246, byte.MaxValue),
		new Color32(209, 110, 250, byte.MaxValue),
		new Color32(247, 148, 29, byte.MaxValue),
		new Color32(132, byte.MaxValue, 115, byte.MaxValue),
		new Color32(128, 128, 128, byte.MaxValue)
	};

	/// <summary>
	/// Produces a three-digit padded index, so 2 gives "winnerscup_002". Icon 1 is used for
	/// eliminated players and empty slots, and icons 2 to 5 for groups 1 to 4.
	/// </summary>
	private static readonly string ui_icon_bg = "winnerscup_{0:D3}";

	private void OnEnable()
	{
		GetUserDataTable(out List<TournamentUserInfo> oUserDataTable);
		TournamentUserInfo[] slotUsers = new TournamentUserInfo[SpBG.Length];
		int userIndex = 0;
		if (Round == ArenaCupInfo.ERoundState.RoundOf16)
		{
			// Slots are filled in sorted order, so the table must not hold more players than SpBG
			// has slots.
			oUserDataTable.Sort(TournamentUserInfo.CompareTrophyPoint);
			for (int i = 0; i < oUserDataTable.Count; i++)
			{
				slotUsers[i] = oUserDataTable[i];
			}
		}
		else if (Round == ArenaCupInfo.ERoundState.QuarterFinals)
		{
			// Players with an odd match number fill slots upward from 0, and even ones fill upward
			// from 2. With match numbers 1, 1, 2, 2 they land in slots 0, 1, 2, 3; a lone
			// odd-match player leaves slot 1 empty.
			if (oUserDataTable.Count > 0)
			{
				oUserDataTable.Sort(TournamentUserInfo.CompareQuarterFinalsMatchNum);
				int oddSlot = 0;
				int evenSlot = 2;
				for (int j = 0; j < oUserDataTable.Count; j++)
				{
					if (oUserDataTable[j].iQuarterFinalsMatchNum % 2 == 1)
					{
						slotUsers[oddSlot++] = oUserDataTable[j];
					}
					else
					{
						slotUsers[evenSlot++] = oUserDataTable[j];
					}
				}
			}
		}
		else if (Round == ArenaCupInfo.ERoundState.SemiFinals)
		{
			if (oUserDataTable.Count > 0)
			{
				oUserDataTable.Sort(TournamentUserInfo.CompareSemiFinalsMatchNum);
				int oddSlot = 0;
				int evenSlot = 2;
				for (int k = 0; k < oUserDataTable.Count; k++)
				{
					if (oUserDataTable[k].iSemiFinalsMatchNum % 2 == 1)
					{
						slotUsers[oddSlot++] = oUserDataTable[k];
					}
					else
					{
						slotUsers[evenSlot++] = oUserDataTable[k];
					}
				}
			}
		}
		else
		{
			// The final, and any other round, uses the semi-final ordering.
			oUserDataTable.Sort(TournamentUserInfo.CompareSemiFinalsMatchNum);
			for (int l = 0; l < oUserDataTable.Count; l++)
			{
				slotUsers[l] = oUserDataTable[l];
			}
		}
		// userIndex counts the filled slots, so the k-th non-empty slot shows the k-th player of
		// the sorted table, not slotUsers[m].
		userIndex = 0;
		for (int m = 0; m < slotUsers.Length; m++)
		{
			if (slotUsers[m] != null)
			{
				LbName[m].text = oUserDataTable[userIndex].userName;
				// A player is drawn as eliminated when the cup has moved past this round and this
				// round is the last one they reached.
				if (Singleton<ArenaCupDatas>.instance.eLastRoundState != Round && oUserDataTable[userIndex].lastRound == Round)
				{
					SpBG[m].spriteName = GetSprNameFailedIcon();
					Color32 failedColor = groupColors[groupColors.Length - 1];
					LbName[m].gradientTop = Color.white;
					LbName[m].gradientBottom = failedColor;
				}
				else
				{
					SpBG[m].spriteName = GetSprNameGroupIcon(oUserDataTable[userIndex].iRoundOf16GroupNum);
					Color32 groupColor = groupColors[oUserDataTable[userIndex].iRoundOf16GroupNum - 1];
					LbName[m].gradientTop = Color.white;
					LbName[m].gradientBottom = groupColor;
				}
				// There is one line marker; it is reparented onto the local player's slot and
				// sized to it, so if that player appears in more than one slot, the last one wins.
				if (oUserDataTable[userIndex].uid == Singleton<NetWorkObject>.instance.m_UserSeq)
				{
					SpLineMark.cachedTransform.parent = SpBG[m].cachedTransform;
					SpLineMark.cachedTransform.localPosition = Vector3.zero;
					SpLineMark.cachedTransform.localScale = new Vector3(1f, 1.2f, 1f);
					SpLineMark.width = SpBG[m].width;
					SpLineMark.height = SpBG[m].height;
				}
				userIndex++;
			}
			else
			{
				// An empty slot gets the eliminated icon, the matching Failed object when any are
				// assigned, and a blank name; OnDisable hides the Failed objects again.
				SpBG[m].spriteName = GetSprNameFailedIcon();
				if (Failed.Length > 0)
				{
					Failed[m].SetActive(value: true);
				}
				LbName[m].text = string.Empty;
			}
		}
		oUserDataTable.Clear();
		oUserDataTable = null;
	}

	private void OnDisable()
	{
		for (int i = 0; i < Failed.Length; i++)
		{
			Failed[i].SetActive(value: false);
		}
	}

	/// <summary>
	/// Quarter-final and semi-final items span two groups, GroupNumber and GroupNumber + 1,
	/// appended to one list. The final ignores GroupNumber, and any other round leaves the list
	/// empty.
	/// </summary>
	private void GetUserDataTable(out List<TournamentUserInfo> oUserDataTable)
	{
		oUserDataTable = new List<TournamentUserInfo>();
		switch (Round)
		{
		case ArenaCupInfo.ERoundState.RoundOf16:
			Singleton<ArenaCupDatas>.instance.GetUserList_RoundOf16(GroupNumber, ref oUserDataTable);
			break;
		case ArenaCupInfo.ERoundState.QuarterFinals:
			Singleton<ArenaCupDatas>.instance.GetUserList_QuarterFinals(GroupNumber, ref oUserDataTable);
			Singleton<ArenaCupDatas>.instance.GetUserList_QuarterFinals(GroupNumber + 1, ref oUserDataTable);
			break;
		case ArenaCupInfo.ERoundState.SemiFinals:
			Singleton<ArenaCupDatas>.instance.GetUserList_SemiFinals(GroupNumber, ref oUserDataTable);
			Singleton<ArenaCupDatas>.instance.GetUserList_SemiFinals(GroupNumber + 1, ref oUserDataTable);
			break;
		case ArenaCupInfo.ERoundState.Final:
			Singleton<ArenaCupDatas>.instance.GetUserList_Final(ref oUserDataTable);
			break;
		}
	}

	/// <summary>
	/// The shared builder is reset first. Groups 1 to 4 map to icons 2 to 5, and any other number
	/// appends nothing, so an empty string is returned.
	/// </summary>
	private string GetSprNameGroupIcon(int InGroupNum)
	{
		Utility.Game.sharedSB.Length = 0;
		switch (InGroupNum)
		{
		case 1:
			Utility.Game.sharedSB.AppendFormat(ui_icon_bg, 2);
			break;
		case 2:
			Utility.Game.sharedSB.AppendFormat(ui_icon_bg, 3);
			break;
		case 3:
			Utility.Game.sharedSB.AppendFormat(ui_icon_bg, 4);
			break;
		case 4:
			Utility.Game.sharedSB.AppendFormat(ui_icon_bg, 5);
			break;
		}
		return Utility.Game.sharedSB.ToString();
	}

	private string GetSprNameFailedIcon()
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(ui_icon_bg, 1);
		return Utility.Game.sharedSB.ToString();
	}

	public void OnClickMoveToRound()
	{
		uiBattle.MoveToRoundInfo(Round, GroupNumber);
	}
}
