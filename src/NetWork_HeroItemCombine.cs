using System.Collections.Generic;
using System.Text;

/// <summary>
/// Combines equipment: sends the picked materials (array_item_seq_1 to 5, 0 for an empty slot).
/// The materials leave the inventory; the reply's new piece joins it, and is_special tells whether
/// the combine came out excellent.
/// </summary>
internal class NetWork_HeroItemCombine : NetWork_Base
{
	public EquipmentInfo CombinedItem = null;
	public bool isExcellent = false;

	readonly List<long> materialSeqs = new List<long>();

	public NetWork_HeroItemCombine()
	{
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_COMBINE;
	}

	public void Send(List<EquipmentInfo> materials)
	{
		materialSeqs.Clear();

		StringBuilder sb = Utility.Game.sharedSB;
		for (int i = 0; i < Popup_CombineEQ.MaxMaterialCount; ++i)
		{
			long seq = 0;
			if (i < materials.Count)
			{
				seq = materials[i].uid;
				materialSeqs.Add(seq);
			}
			sb.Length = 0;
			sb.AppendFormat(packet_string.array_item_seq_, i + 1);
			packet.Add(sb.ToString(), seq);
		}
		sb.Length = 0;

		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject rv = JSONObject.Create(Packet);

		int iResult = 0;
		rv.GetField(ref iResult, packet_string.result);

		if (iResult != (int)ErrorCode.ERROR_CODE_SUCCESS)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

		for (int i = 0; i < materialSeqs.Count; ++i)
		{
			Singleton<AccountInfo>.instance.Items.Remove(materialSeqs[i]);
		}

		CombinedItem = RecvNetData.RecvItem(ResItem.eType.Item, rv.GetField(packet_string.item_info)) as EquipmentInfo;

		int special = 0;
		rv.GetField(ref special, packet_string.is_special);
		isExcellent = special > 0;

		if (netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}

		ClearData();
	}
}
