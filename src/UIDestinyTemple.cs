/*
 * Opening sends a destiny load request carrying the game's language setting, and a successful
 * reply runs Refresh. Refresh reads the dice controller singleton and the resource manager's
 * temple data and writes them into plain-text labels. The board label gets one line per block in
 * the data's order, and a failed reply leaves every label as it was.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Destiny temple: on open loads the dice board (NetWork_LoadDestiny into DestinyDiceCtrl) and shows
/// DestinyTempleDataStorage's blocks with their state (the player's block, arrived blocks, betting
/// rates), the three dice counts, the time to the next free dice and the running events.
/// </summary>
public class UIDestinyTemple : MonoBehaviour, IManagerUI
{
	public UILabel LbPosition;
	public UILabel LbNormalDice;
	public UILabel LbOddDice;
	public UILabel LbEvenDice;
	public UILabel LbFreeDiceTime;
	public UILabel LbBoard;
	public UILabel LbEvents;

	public void OpenUI()
	{
		gameObject.SetActive(true);
		NetWork_LoadDestiny packet = (NetWork_LoadDestiny)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_DESTINY, NetAck_LoadDestiny);
		packet.Send((int)Utility.Game.LanguageConfig);
	}

	public void CloseUI(bool bDontDestroy)
	{
		gameObject.SetActive(false);
	}

	void NetAck_LoadDestiny(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			return;
		}
		Refresh();
	}

	void Refresh()
	{
		DestinyDiceCtrl dice = SingletonTemplate<DestinyDiceCtrl>.Instance;
		LbPosition.text = dice.Position.ToString();
		LbNormalDice.text = dice.NormalDice.ToString();
		LbOddDice.text = dice.OddDice.ToString();
		LbEvenDice.text = dice.EvenDice.ToString();
		// DateTime.MaxValue stands for no free dice pending, so the label is blanked instead of
		// showing that date.
		if (dice.DiceFreeTime == DateTime.MaxValue)
		{
			LbFreeDiceTime.text = string.Empty;
		}
		else
		{
			LbFreeDiceTime.text = dice.DiceFreeTime.ToString("yyyy-MM-dd HH:mm");
		}

		StringBuilder sb = new StringBuilder();
		DestinyTempleDataStorage data = Singleton<ResourceManager>.instance.destinyTempleData;
		if (data != null && data.blockData != null)
		{
			foreach (ResDestinyBlock block in data.blockData)
			{
				DestinyDiceCtrl.BlockInfo state;
				// TryGetValue leaves state null when the controller has no entry for the block,
				// and such lines get no rate suffix. For example, block 3 at position 3 with rate
				// 2 and arrived reads "> 3 [type] reward (low-high) x2 *".
				dice.Blocks.TryGetValue(block.iBlockIndex, out state);
				sb.AppendFormat("{0}{1} [{2}] {3} ({4}-{5})", block.iBlockIndex == dice.Position ? "> " : "  ", block.iBlockIndex, block.iBlockType, block.iRewardIndex, block.iLowBattingPrice, block.iHighBattingPrice);
				if (state != null)
				{
					sb.AppendFormat(" x{0}{1}", state.bettingRate, state.isArrived ? " *" : string.Empty);
				}
				sb.Append('\n');
			}
		}
		LbBoard.text = sb.ToString();

		// Setting Length to 0 reuses the builder for the event text. The board text has already
		// been copied out, so clearing it here loses nothing.
		sb.Length = 0;
		foreach (DestinyDiceCtrl.EventInfo.IncDiceEvent ev in dice.eventInfo.IncDiceEvents)
		{
			sb.AppendFormat("+{0} ({1:yyyy-MM-dd} - {2:yyyy-MM-dd})\n", ev.value, ev.start, ev.end);
		}
		foreach (DestinyDiceCtrl.EventInfo.SpecialBlockEvent ev in dice.eventInfo.SpecialBlockEvents)
		{
			sb.AppendFormat("{0}: {1} x{2} ({3:yyyy-MM-dd} - {4:yyyy-MM-dd})\n", ev.position, ev.itemIndex, ev.rewardCount, ev.start, ev.end);
		}
		LbEvents.text = sb.ToString();
	}
}
