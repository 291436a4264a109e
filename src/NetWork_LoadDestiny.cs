/*
 * Requests the destiny dice board state for a language type and an optional event id, then pushes
 * each part of the reply into the DestinyDiceCtrl singleton. Recv checks the result code first and
 * stops at ErrorResult on any nonzero value. Otherwise it applies, in order, the position, the
 * dice counts and free refresh time, the event list, and the per-block board state. It then calls
 * the callback and clears data. Each optional JSON section is applied only when present, so a
 * reply without one leaves that part of the controller as it was.
 */
using UnityEngine;
using System;

public class NetWork_LoadDestiny : NetWork_Base
{
	public NetWork_LoadDestiny()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_DESTINY;
	}

	/// <summary>
	/// The values are added to the packet before the object is handed to NetWorkObject, so the
	/// request must be filled first; event_id defaults to 0.
	/// </summary>
	public void Send(int lang_type, int event_id = 0)
	{
		this.packet.Add(packet_string.lang_type, lang_type);
		this.packet.Add(packet_string.event_id, event_id);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json_data = JSONObject.Create(Packet, -2, false, false);

		int result = 0;
		json_data.GetField(ref result, packet_string.result, null);
		if(result != 0)
		{
			ErrorResult((ErrorCode) result);
			return;
		}

		// Starts at 0, and RefreshPostion is called with it whether or not the reply filled it.
		int position = 0;
		json_data.GetField(ref position, packet_string.position, null);
		SingletonTemplate<DestinyDiceCtrl>.Instance.RefreshPostion(position);

		JSONObject dice_info_obj = json_data.GetField(packet_string.dice_info);
		if(dice_info_obj != null)
		{
			short nornalDice = 0;
			short oddDice = 0;
			short evenDice = 0;
			dice_info_obj.GetField(ref nornalDice, packet_string.normal_dice, null);
			dice_info_obj.GetField(ref oddDice, packet_string.odd_dice, null);
			dice_info_obj.GetField(ref evenDice, packet_string.even_dice, null);
			SingletonTemplate<DestinyDiceCtrl>.Instance.RefreshDiceCount(nornalDice, oddDice, evenDice);

			System.DateTime refreshTime;
			string strTime = string.Empty;
			dice_info_obj.GetField(ref strTime, packet_string.refresh_time, null);
			
			// An empty or unparsable refresh_time becomes DateTime.MaxValue, which places the next
			// free dice time as far ahead as possible instead of at the default.
			if(false == System.DateTime.TryParse(strTime, out refreshTime))
			{
				refreshTime = System.DateTime.MaxValue;
			}

			SingletonTemplate<DestinyDiceCtrl>.Instance.RefreshDiceFreeTime(refreshTime);
		}

		JSONObject event_info_obj = json_data.GetField(packet_string.event_info);
		if(event_info_obj != null)
		{
			int eventId = 0;
			event_info_obj.GetField(ref eventId, packet_string.event_id, null);

			JSONObject event_detail_obj = event_info_obj.GetField(packet_string.event_detail);
			if(event_detail_obj != null)
			{
				// The event list is cleared only when event_detail exists; a reply with event_info
				// but no detail keeps the earlier events.
				SingletonTemplate<DestinyDiceCtrl>.Instance.eventInfo.ClearEventList();

				int eventType = 0;
				int eventSubType = 0;

				DateTime startTime = DateTime.MinValue;
				DateTime endTime = DateTime.MinValue;

				event_detail_obj.GetField(ref eventType, packet_string.event_type, null);
				event_detail_obj.GetField(ref eventSubType, packet_string.event_subtype, null);

				string strTime = string.Empty;
				event_detail_obj.GetField(ref strTime, packet_string.start_time, null);

				// Unparsable start or end text becomes DateTime.MaxValue, matching the dice
				// refresh time above.
				if(false == System.DateTime.TryParse(strTime, out startTime))
				{
					startTime = DateTime.MaxValue;
				}

				event_detail_obj.GetField(ref strTime, packet_string.end_time, null);

				if(false == System.DateTime.TryParse(strTime, out endTime))
				{
					endTime = DateTime.MaxValue;
				}

				// Subtype 1 adds a single increase-dice event carrying event_value; subtype 2 adds
				// one special-block event per block_info entry; any other subtype only clears the
				// list.
				if(1 == eventSubType)
				{
					int increaseValue = 0;

					event_detail_obj.GetField(ref increaseValue, packet_string.event_value, null);

					SingletonTemplate<DestinyDiceCtrl>.Instance.eventInfo.AddIncDiceEvent(eventId, startTime, endTime, increaseValue);

				}
				else if(2 == eventSubType)
				{
					JSONObject block_info_obj = event_detail_obj.GetField(packet_string.block_info);

					if(block_info_obj != null)
					{
						for(int i = 0; i < block_info_obj.Count; i++)
						{
							int position_event = 0;
							int item_index = 0;
							int reward_value = 0;
							int reward_count = 0;

							block_info_obj[i].GetField(ref position_event, packet_string.position, null);
							block_info_obj[i].GetField(ref item_index, packet_string.item_index, null);
							block_info_obj[i].GetField(ref reward_value, packet_string.event_value, null);
							block_info_obj[i].GetField(ref reward_count, packet_string.reward_count, null);

							// position is narrowed to byte, so a value above 255 wraps, e.g. 260
							// becomes 4.
							SingletonTemplate<DestinyDiceCtrl>.Instance.eventInfo.AddSpecialBlockEvent(eventId, startTime, endTime, (byte)position_event, item_index, reward_value, reward_count);
						}
					}
				}

			}
		}

		JSONObject block_info = json_data.GetField(packet_string.block_info);
		if(block_info != null)
		{
			for(int i = 0; i < block_info.Count; i++)
			{
				short boardIndex = 0;
				block_info[i].GetField(ref boardIndex, packet_string.index, null);

				short arrived = 0;
				block_info[i].GetField(ref arrived, packet_string.arrived_state, null);

				short bettingRate = 0;
				block_info[i].GetField(ref bettingRate, packet_string.betting_rate, null);

				// arrived_state is treated as a flag where only the value 1 means arrived; 0, 2 or
				// any other value passes false.
				SingletonTemplate<DestinyDiceCtrl>.Instance.RefreshBlockInfo(boardIndex, (1 == arrived), bettingRate);
			}
		}

		// result is 0 here, because every nonzero result returned earlier through ErrorResult.
		if(netCallback != null)
		{
			netCallback((ErrorCode)result);
		}

		ClearData();
	}


}
