/*
 * Sends which Kabbalah slot a battle mode uses as its defense party and applies the server's
 * confirmed choice. Recv maps the echoed mode code to a battle mode and saves the slot, reduced
 * from 1-based to 0-based.
 */
using UnityEngine;

public class NetWork_Set_Kavala_Defence_Slot : NetWork_Base
{
	public NetWork_Set_Kavala_Defence_Slot()
	{
		packet_code = PacketCode.COMM_PROTOCOL_SET_KAVALA_DEFENCE_SLOT;
	}
	
	public void Send(int mode_type, int slot_index)
	{
		packet.Add(packet_string.mode_type, mode_type);
		packet.Add(packet_string.kavala_slot, slot_index);
		NetWorkObject.instance.Send(this);
	}
	
	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);
		
		int result = 0;
		jsonRecv.GetField(ref result, packet_string.result);
		if(result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		int iModeType = 0;
		int iSlotIndex = 0;
		jsonRecv.GetField(ref iModeType, packet_string.mode_type);
		jsonRecv.GetField(ref iSlotIndex, packet_string.kavala_slot);
		// Mode codes 5, 11 and 10 map to arena, winners cup and guild war defense; any other code
		// is ignored and nothing is saved.
		switch(iModeType)
		{
		case 5:		// 아레나
			Singleton<AccountInfo>.instance.Kabbalah.SaveKabbalahIndexOnMode(iSlotIndex - 1, eBattleMode.ARENA_DEFENSEPARTY);
			break;
		case 11:	// 위너즈컵
			Singleton<AccountInfo>.instance.Kabbalah.SaveKabbalahIndexOnMode(iSlotIndex - 1, eBattleMode.ARENACUP_DEFENSEPARTY);
			break;
		case 10:	// 길드전
			Singleton<AccountInfo>.instance.Kabbalah.SaveKabbalahIndexOnMode(iSlotIndex - 1, eBattleMode.GUILDWAR_DEFENSEPARTY);
			break;
		}

		if(netCallback != null)
			netCallback((ErrorCode)result);

		ClearData();
	}
}
