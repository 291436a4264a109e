/*
 * Sells equipment in requests of up to five item seqs each. The list overload stores the list in
 * NetDataManager.SellItems and RecursiveSell takes items off its front. Each successful Recv
 * deletes the sold seqs, updates gold and calls RecursiveSell again until the list is empty.
 * EndSell then releases the waiting indicator, calls netCallback once and clears the list. The
 * single-item overload sets SellItems to null, so its Recv goes straight to EndSell. An error
 * reply clears SellItems and returns.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

//------------------------------------------------------------------------
// 아이템 판매 프로토콜
//------------------------------------------------------------------------

class NetWork_HeroItemSale : NetWork_Base
{
	public NetWork_HeroItemSale()
	{
		// 프로토콜 코드 설정
		packet_code = PacketCode.COMM_PROTOCOL_HERO_ITEM_SALE;
	}

	public void Send(List<EquipmentInfo> sellItems)
	{
        // The reference is stored, not a copy, so the caller's list is emptied by RemoveAt as
        // batches are sent.
        NetDataManager.SellItems = sellItems;
        RecursiveSell((int)ErrorCode.ERROR_CODE_SUCCESS);
    }

    public void Send(EquipmentInfo eInfo)
    {
        NetDataManager.SellItems = null;

        packet.Clear();

        // 패킷 데이터 추가
        StringBuilder sb = Utility.Game.sharedSB;
        sb.Length = 0;

        sb.AppendFormat(packet_string.array_del_item_seq_, 1);
        packet.Add(sb.ToString(), eInfo.uid);
        sb.Length = 0;

        // Keys 2 to 5 are always sent with 0, so every request carries exactly five keys.
        for (int i = 2; i <= 5; ++i)
        {
            sb.AppendFormat(packet_string.array_del_item_seq_, i);
            packet.Add(sb.ToString(), 0);
            sb.Length = 0;
        }

        // 넷워크 전송
        Singleton<NetWorkObject>.instance.Send(this);
    }

    void RecursiveSell(int iResult)
    {
        // An empty list ends the sale at once with the given result and sends nothing; it also
        // ends the chain after the last batch.
        if (NetDataManager.SellItems.Count <= 0)
        {
            EndSell(iResult);
            return;
        }

        // 로딩 차단
        Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();

        // 패킷 데이터 추가
        packet.Clear();

        StringBuilder sb = Utility.Game.sharedSB;
        sb.Length = 0;

        int i = 1;
        // Example: with 7 items, the first request sends keys 1 to 5, and the next sends keys 1
        // and 2 with keys 3 to 5 set to 0.
        for (; NetDataManager.SellItems.Count > 0 && i <= 5; ++i)
        {
            sb.AppendFormat(packet_string.array_del_item_seq_, i);
            packet.Add(sb.ToString(), NetDataManager.SellItems[0].uid);
            sb.Length = 0;

            NetDataManager.SellItems.RemoveAt(0);
        }

        // Here i is one past the last key that was filled, so padding starts there.
        for (int j = i; j <= 5; ++j)
        {
            sb.AppendFormat(packet_string.array_del_item_seq_, j);
            packet.Add(sb.ToString(), 0);
            sb.Length = 0;
        }

        // 넷워크 전송
        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
	{
		JSONObject rv = JSONObject.Create(Packet);

		int iResult = 0;
		// 결과값 처리
		rv.GetField(ref iResult, packet_string.result);
			
		if(iResult != (int)ErrorCode.ERROR_CODE_SUCCESS)
		{
			ErrorResult((ErrorCode)iResult);
            NetDataManager.SellItems = null;
            return;
		}

		// 변화한 테이블 반영
		StringBuilder sb = Utility.Game.sharedSB;
		sb.Length = 0;
		// The reply is expected to echo the five keys; 0 or an unknown seq fails ContainsKey and
		// is skipped.
		for(int i = 1; i <= 5; ++i)
		{
			long del_seq = 0;

			sb.AppendFormat(packet_string.array_del_item_seq_, i);
            rv.GetField(ref del_seq, sb.ToString());
			sb.Length = 0;

			if(Singleton<AccountInfo>.instance.Items.ContainsKey(del_seq))
			{
				Singleton<AccountInfo>.instance.Items.Remove(del_seq);
            }
		}

		rv.GetField(ref Singleton<AccountInfo>.instance.account.Gold, packet_string.after_gold);

        // Null means the single-item path was used; a list, even an empty one, goes through
        // RecursiveSell, which ends the chain when it is empty.
        if (NetDataManager.SellItems == null)
        {
            EndSell(iResult);
        }
        else
        {
            RecursiveSell(iResult);
        }
    }

    /// <summary>
    /// Ends both paths: the indicator is released, netCallback gets the final result, and SellItems
    /// is reset for the next sale.
    /// </summary>
    void EndSell(int iResult)
    {
        // 로딩 해제
        Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

        if (netCallback != null)
        {
            netCallback((ErrorCode)iResult);
        }

        ClearData();
        NetDataManager.SellItems = null;
    }
}
