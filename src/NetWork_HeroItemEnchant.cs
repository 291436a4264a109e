/*
 * Enchants an equipment item, possibly repeated, with gold or with enchant stones, and applies the
 * outcome. Send resets the result fields and remembers the item seq, because the reply is matched
 * to that stored seq rather than to one read from the packet. Recv always updates gold and, when
 * the server echoes the stone flag, the stone count. Only on success does it set the new enchant
 * level, recompute the main option and overwrite every bonus option. Rewardables are added and
 * netCallback is called on both success and failure of the enchant itself.
 */
using UnityEngine;
using System.Text;

//------------------------------------------------------------------------
// 아이템 강화 프로토콜
//------------------------------------------------------------------------
class NetWork_HeroItemEnchant : NetWork_Base
{
	/// <summary>
	/// Set by Send and read by Recv to find the item, so a Recv must follow its own Send.
	/// </summary>
	long targetseq;
	/// <summary>
	/// The number of repeats the server actually performed, which may differ from the repeat_count
	/// that was sent.
	/// </summary>
	public int RealEnchantCount = 0;
	/// <summary>
	/// False after Send and also after an error reply, because Recv returns before reading
	/// is_success.
	/// </summary>
	public bool bSuccess = false; 

	public NetWork_HeroItemEnchant()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_ENCHANT;
	}

	public void Send(int enchant_type, long item_seq, int repeat_count = 1, int use_enchantstone = 0)
	{
        // 성공 여부 초기화
        bSuccess = false;
        RealEnchantCount = 0;

        // 아이템 데이터
        targetseq = item_seq;

        // 패킷 데이터 추가
        packet.Add(packet_string.item_seq, item_seq);
        packet.Add(packet_string.repeat_count, repeat_count);
        packet.Add(packet_string.use_enchantstone, use_enchantstone);
        packet.Add(packet_string.item_enchant_type, enchant_type);
		
		// 넷워크 전송
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject rv = JSONObject.Create(Packet);

		int iResult = 0;
		// 결과값 처리
		rv.GetField(ref iResult, packet_string.result);
			
		if (iResult != (int)ErrorCode.ERROR_CODE_SUCCESS)
		{
			ErrorResult((ErrorCode)iResult);
			return;
		}

        int success = 0;
        rv.GetField(ref success, packet_string.is_success);
        bSuccess = success > 0;

        rv.GetField(ref RealEnchantCount, packet_string.real_repeat_count);

        rv.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.after_gold);
        int use_enchantstone = 0;
        rv.GetField(ref use_enchantstone, packet_string.use_enchantstone);
        // 인챈트 스톤 강화일 경우
        if (use_enchantstone == Global.ON)
        {
            rv.GetField(ref Singleton<AccountInfo>.instance.account.EquipmentEnchantStone, packet_string.after_enchantstone_count);
        }

        // 강화 성공일 경우 처리
        if (bSuccess)
        {
            // 아이템을 가져옴
            EquipmentInfo _item = Singleton<AccountInfo>.instance.Items[targetseq];

            // 아이템 강화값
            int item_enchant = 0;
            rv.GetField(ref item_enchant, packet_string.after_item_enchant);
            _item.enchant = item_enchant;

            //강화 되었으니 메인옵션에 적용
            eITEMOPTION option = _item.GetMainOption().option;
            // The main stat is recomputed from grade, the new enchant level and the seal state, so
            // enchant must be assigned first; otherwise the old level's value would be used.
            _item.GetMainOption().SetOptionValue((int)option, Singleton<ResourceManager>.instance.GetItemMainStatValue(_item.grade, _item.enchant, option, _item.isSeal));

            // 강화 속성
            StringBuilder sb = Utility.Game.sharedSB;
            sb.Length = 0;
            // Every bonus slot is overwritten, using 1-based keys for type and value; values
            // arrive as double and are stored as float.
            for(int i = 0; i < EquipmentInfo.NumBonusOption; i++)
            {
                int ioptiontype = 0;
                double doptionvalue = 0;

                sb.AppendFormat(packet_string.array_option_type_, i + 1);
                rv.GetField(ref ioptiontype, sb.ToString());
                sb.Length = 0;

                sb.AppendFormat(packet_string.array_option_value_, i + 1);
                rv.GetField(ref doptionvalue, sb.ToString());
                sb.Length = 0;

                _item.GetBonusOption(i).SetOptionValue(ioptiontype, (float)doptionvalue);
            }
        }

        Singleton<AccountInfo>.instance.AddRewardables(rv);

        if (netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		ClearData();
	}
}
