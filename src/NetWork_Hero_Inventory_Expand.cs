/*
 * Requests a hero inventory expansion paid with the given consume type. On a successful reply it
 * copies the new crystal, gold and expansion count into the account, shows any rewardables, then
 * notifies the caller and clears the request.
 */
using UnityEngine;

internal class NetWork_Hero_Inventory_Expand : NetWork_Base
{
    public NetWork_Hero_Inventory_Expand()
    {
        packet_code = PacketCode.COMM_PROTOCOL_HERO_INVENTORY_EXPAND;
    }

    public void Send(eConsumeType consume_type)
    {
        // The enum is sent as its int value.
        packet.Add(packet_string.consume_type, (int)consume_type);
        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        var result_info = JSONObject.Create(Packet);
        int res = 0;
        result_info.GetField(ref res, packet_string.result);

        if (res != (int)ErrorCode.ERROR_NONE) {
            ErrorResult((ErrorCode)res, null);
            return;
        }

        NetWork.RecvNetData.ReadCrystalInfo(result_info);
        
        result_info.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.gold);
        result_info.GetField(ref Singleton<AccountInfo>.instance.account.HeroExpandCount, packet_string.hero_expand_count);
        // This runs only after Gold and HeroExpandCount are stored, so it sees the values from
        // this reply.
        Singleton<AccountInfo>.instance.account.UpdateMaxValue();
        
        Singleton<AccountInfo>.instance.AddRewardables(result_info);
        Singleton<AccountInfo>.instance.ShowPopupRewardable();

        if(netCallback != null)
        {
            netCallback((ErrorCode)res);
        }
        ClearData();
    }
}
