using System.Collections.Generic;

/// <summary>
/// Resets the skills of the chosen kabbalah slots for crystals (Popup_KabbalahSkillReset's bit mask,
/// bit i for slot i): the slots are emptied and their arena points are free again.
/// </summary>
public class NetWork_Reset_Kavala_Skill : NetWork_Base
{
	private int resetSlot;

	public NetWork_Reset_Kavala_Skill()
	{
		packet_code = PacketCode.COMM_PROTOCOL_RESET_KAVALA_SKILL;
	}

	public void Send(int slot_mask)
	{
		resetSlot = slot_mask;
		packet.Add(packet_string.kavala_slot, slot_mask);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);

		int result = 0;
		jsonRecv.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		RecvNetData.ReadCrystalInfo(jsonRecv);

		for (int slot = 0; slot < Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount; slot++)
		{
			if ((resetSlot & (1 << (slot & 0x1f))) == 0)
				continue;

			Dictionary<int, int> skills = Singleton<AccountInfo>.instance.Kabbalah.SelectKabbalahDictionary(slot);
			if (skills != null)
				skills.Clear();

			if (Singleton<AccountInfo>.instance.account.UsedArenaPoint != null && slot < Singleton<AccountInfo>.instance.account.UsedArenaPoint.Length)
				Singleton<AccountInfo>.instance.account.UsedArenaPoint[slot] = 0;
		}
		Singleton<AccountInfo>.instance.Kabbalah.KabbalahStat = null;

		if (netCallback != null)
			netCallback((ErrorCode)result);

		ClearData();
	}
}
