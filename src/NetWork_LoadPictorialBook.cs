/*
 * Requests the pictorial book and, on success, adds one PictorialBookData per received hero group
 * to Pictorial.DicBookData before firing the callback.
 */
using UnityEngine;

class NetWork_LoadPictorialBook : NetWork_Base
{
	public NetWork_LoadPictorialBook()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_PICTORIAL_BOOK;
	}

	public void Send()
	{
		Singleton<NetWorkObject>.instance.Send( this );
	}

	public override void Recv(string Packet)
	{
		JSONObject jsonRecv = JSONObject.Create(Packet);

		int nNetResult = 0;
		jsonRecv.GetField( ref nNetResult , packet_string.result );
		if (nNetResult != 0)
		{
			ErrorResult((ErrorCode)nNetResult);
			return;
		}
		
		JSONObject jsonData = jsonRecv.GetField( packet_string.pictorialbook );
		for(int i=0; i<jsonData.Count; i++)		//현재 유저의 모든 도감, 유닛 정보가 온다
		{
			PictorialBookData BookData	= new PictorialBookData();
			jsonData[i].GetField( ref BookData.groupId , packet_string.hero_group_id );
			jsonData[i].GetField( ref BookData.awakenState , packet_string.awaken_state );
			jsonData[i].GetField( ref BookData.reward , packet_string.reward );
			
			int isDead = 0;
			int rewardDead = 0;
			jsonData[i].GetField( ref isDead , packet_string.is_deathknight );
			// Any positive value counts as true, for both the owned flag and the reward flag.
			BookData.isDeathKnightGet = isDead > 0;
			
			jsonData[i].GetField( ref rewardDead , packet_string.reward_deathknight );
			BookData.isDeathKnightReward = rewardDead > 0;

			// The dictionary is not cleared here, so an existing entry for a groupId is kept and
			// the new data for that group is discarded. This applies both to repeated loads and to
			// duplicates within one reply.
			if( false == Singleton<AccountInfo>.instance.Pictorial.DicBookData.ContainsKey(BookData.groupId) )
				Singleton<AccountInfo>.instance.Pictorial.DicBookData.Add(BookData.groupId, BookData);
		}

		if(netCallback != null)
		{
			netCallback((ErrorCode)nNetResult);
		}
		ClearData();
	}
	
}
