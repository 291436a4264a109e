/*
 * Sends a death knight enchant for a target hero, with two optional material hero seqs that
 * default to 0, and applies the server's result locally. On success it refreshes gold, arcanum and
 * the three essence counts, and sets the death knight level on the hero named in the reply. It
 * then removes up to five consumed heroes and a server-counted number of consumed items from the
 * account maps. Rewardables are added and shown before the callback.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

internal class NetWork_Enchant_DeathKnight : NetWork_Base
{
	public NetWork_Enchant_DeathKnight()
	{
		packet_code = PacketCode.COMM_PROTOCOL_ENCHANT_DEATHKNIGHT;
	}

    public void Send( long Target_hero_seq, long Death_Seq = 0, long Material_Seq = 0)
    {
	    packet.Add(packet_string.hero_seq, Target_hero_seq);
	    // The two extra heroes go under 1-based keys 1 and 2. A seq of 0 is sent unchanged when no
	    // hero was chosen.
	    packet.Add(string.Format(packet_string.array_hero_seq_, 1), Death_Seq);
	    packet.Add(string.Format(packet_string.array_hero_seq_, 2), Material_Seq);
	    
	    NetWorkObject.instance.Send( this );
    }

    public override void Recv( string Packet)
    {
        JSONObject recvData = JSONObject.Create(Packet, -2, false, false);
	    
	    Int32 result = 0;
	    recvData.GetField(ref result, packet_string.result);

	    if (result != (int)ErrorCode.NONE) {
		    ErrorResult((ErrorCode)result);
		    return;
	    }

	    recvData.GetField(ref AccountInfo.instance.account.Gold, packet_string.after_gold);
	    recvData.GetField(ref AccountInfo.instance.account.ArcanumCount, packet_string.arcanum);
	    recvData.GetField(ref AccountInfo.instance.account.LowEssenceCount, packet_string.low_essence);
	    recvData.GetField(ref AccountInfo.instance.account.MiddleEssenceCount, packet_string.middle_essence);
	    recvData.GetField(ref AccountInfo.instance.account.HighEssenceCount, packet_string.high_essence);

	    Int64 hero_seq = 0;
	    recvData.GetField(ref hero_seq, packet_string.hero_seq);

	    HeroInfo hero_info = null;

	    // The hero seq comes from the reply, not from the sent target. If the account holds no
	    // such hero, the level update and the chat system message are both skipped.
	    if (AccountInfo.instance.Heroes.ContainsKey(hero_seq))
		    hero_info = AccountInfo.instance.Heroes[hero_seq];

	    Int32 iDeathKnightFloor = 0;
	    recvData.GetField(ref iDeathKnightFloor, packet_string.deathknight_floor);

	    if (hero_info != null) {
		    hero_info.DeathKnightLevel = iDeathKnightFloor;
		    Singleton<ChatManager>.instance.SendSystem_DeathKnightEchantMax(hero_info);
	    }

	    // This borrows the shared builder from NetWork_Base, and each key below overwrites its
	    // contents.
	    StringBuilder tempSB = NetWork_Base.sb;

	    // Exactly five deleted-hero keys are read, numbered 1 to 5. A seq that matches no hero in
	    // the map is ignored.
	    for (Int32 i = 0; i < 5; ++i) {
		    tempSB.Length = 0;
		    tempSB.AppendFormat(packet_string.array_del_hero_seq_, i + 1);

		    Int64 iHeroDelSeq = 0;
		    recvData.GetField(ref iHeroDelSeq, tempSB.ToString());

		    if (AccountInfo.instance.Heroes.ContainsKey(iHeroDelSeq)) {
			    AccountInfo.instance.Heroes.Remove(iHeroDelSeq);
		    }
	    }

	    // 합성 처리에 사용된 아이템 삭제처리.
	    int iItemDelNum = 0;
	    recvData.GetField(ref iItemDelNum, packet_string.delete_item_num);

	    // Unlike heroes, the number of item keys comes from delete_item_num. A count of 0 or less
	    // removes nothing.
	    for (int i = 0; i < iItemDelNum; i++) {
		    tempSB.Length = 0;
		    tempSB.AppendFormat(packet_string.array_del_item_seq_, i + 1);

		    long tempSeq = 0;
		    recvData.GetField(ref tempSeq, tempSB.ToString());

		    if (AccountInfo.instance.Items.ContainsKey(tempSeq)) {
			    AccountInfo.instance.Items.Remove(tempSeq);
		    }
	    }
	    
	    AccountInfo.instance.AddRewardables( recvData );
		AccountInfo.instance.ShowPopupRewardable( );
	    
	    if(netCallback != null )
		    netCallback((ErrorCode)result );
	    ClearData();
    }
}
