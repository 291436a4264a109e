/*
 * Holds the destiny dice board state that network replies write through the Refresh methods. These
 * are the player's position, the three dice counts, the next free dice time, each block's arrival
 * and betting rate, and the event lists. RefreshDiceCount also copies the counts into the account,
 * so both places agree after each reply.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// State of the destiny temple's dice board, filled by NetWork_LoadDestiny: the player's block,
/// dice counts, the next free dice time, each block's state and the running events.
/// </summary>
public class DestinyDiceCtrl : SingletonTemplate<DestinyDiceCtrl>
{
	/// <summary>
	/// State of one board block: whether it was reached and its betting rate.
	/// </summary>
	public class BlockInfo
	{
		public bool isArrived;
		public short bettingRate;
	}

	public class EventInfo
	{
		public class IncDiceEvent { public int id; public DateTime start, end; public int value; }
		public class SpecialBlockEvent { public int id; public DateTime start, end; public byte position; public int itemIndex, rewardValue, rewardCount; }

		public List<IncDiceEvent> IncDiceEvents = new List<IncDiceEvent>();
		public List<SpecialBlockEvent> SpecialBlockEvents = new List<SpecialBlockEvent>();

		/// <summary>
		/// Empties both event lists so a new reply can fill them again.
		/// </summary>
		public void ClearEventList()
		{
			IncDiceEvents.Clear();
			SpecialBlockEvents.Clear();
		}

		public void AddIncDiceEvent(int id, DateTime start, DateTime end, int value)
		{
			IncDiceEvents.Add(new IncDiceEvent { id = id, start = start, end = end, value = value });
		}

		public void AddSpecialBlockEvent(int id, DateTime start, DateTime end, byte position, int itemIndex, int rewardValue, int rewardCount)
		{
			SpecialBlockEvents.Add(new SpecialBlockEvent { id = id, start = start, end = end, position = position, itemIndex = itemIndex, rewardValue = rewardValue, rewardCount = rewardCount });
		}
	}

	public int Position { get; private set; }
	public int NormalDice { get; private set; }
	public int OddDice { get; private set; }
	public int EvenDice { get; private set; }
	public DateTime DiceFreeTime { get; private set; }
	public EventInfo eventInfo = new EventInfo();
	/// <summary>
	/// Keyed by board index; an entry appears the first time that block is refreshed.
	/// </summary>
	public Dictionary<short, BlockInfo> Blocks = new Dictionary<short, BlockInfo>();

	public void RefreshPostion(int position) { Position = position; }

	/// <summary>
	/// The counts are mirrored into Account.DiceCount at the eDice indexes, so code reading the
	/// account sees the same numbers.
	/// </summary>
	public void RefreshDiceCount(int normal, int odd, int even)
	{
		NormalDice = normal;
		OddDice = odd;
		EvenDice = even;
		Account account = Singleton<AccountInfo>.instance.account;
		account.DiceCount[(int)AccountInfo.eDice.Colorless] = normal;
		account.DiceCount[(int)AccountInfo.eDice.Odd] = odd;
		account.DiceCount[(int)AccountInfo.eDice.Even] = even;
	}

	public void RefreshDiceFreeTime(DateTime time) { DiceFreeTime = time; }

	/// <summary>
	/// Creates the block on first sight, then updates it in place on later calls.
	/// </summary>
	public void RefreshBlockInfo(short boardIndex, bool isArrived, short bettingRate)
	{
		BlockInfo block;
		if (!Blocks.TryGetValue(boardIndex, out block))
			Blocks[boardIndex] = block = new BlockInfo();
		block.isArrived = isArrived;
		block.bettingRate = bettingRate;
	}
}
