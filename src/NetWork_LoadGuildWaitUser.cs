/*
 * Loads the guild's pending join applicants into a caller-supplied List<SGuildWaitUser>, passed
 * through NetDataManager.WaitUserDatas between Send and Recv. Recv appends one new entry per
 * waituser element without clearing the list first. It then releases the shared reference before
 * the callback.
 */
using UnityEngine;

internal class NetWork_LoadGuildWaitUser : NetWork_Base
{
	public NetWork_LoadGuildWaitUser()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LADDGUILD_WAITUSER;
	}

	public void Send( System.Collections.Generic.List<SGuildWaitUser> list )
	{
		NetDataManager.WaitUserDatas = list;

		// The request carries only the player's own guild id.
		packet.Add( packet_string.guild_seq, Singleton<AccountInfo>.instance.guild.uid );
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject	Jsonpcaket = JSONObject.Create(Packet);
		
		int iResult = 0 ;
		Jsonpcaket.GetField(ref iResult, packet_string.result);
		
		if(iResult != 0)
		{
			ErrorResult((ErrorCode)iResult, null);
			return ;
		}
		
		////////////////////////////////

		JSONObject Json_waitUser = Jsonpcaket.GetField(packet_string.waituser);
		for(int i = 0; i < Json_waitUser.Count; i++)
		{
			SGuildWaitUser item = new SGuildWaitUser();
			
			Json_waitUser[i].GetField(ref item.uid, 			packet_string.user_seq);
			Json_waitUser[i].GetField(ref item.db_index, 		packet_string.db_index);
			Json_waitUser[i].GetField(ref item.heroIndex, 		packet_string.hero_index);
			Json_waitUser[i].GetField(ref item.accountLevel, 	packet_string.level);
			Json_waitUser[i].GetField(ref item.nickName, 		packet_string.nickname);
			Json_waitUser[i].GetField(ref item.ConnectTime, 	packet_string.last_login_time);
			
			int iArenaRank = 0;
			Json_waitUser[i].GetField(ref iArenaRank, 	packet_string.arena_rank);
			// arena_rank arrives as an int and is stored as a byte on the entry.
			item.ArenaRank = (byte)iArenaRank;

			long guild_rank_value = 0;
			Json_waitUser[i].GetField(ref guild_rank_value	, packet_string.guild_rank);
			// guild_rank picks the raid mark through the resource manager, as in the raid ranking
			// requests.
			item.RaidRank = Singleton<ResourceManager>.instance.GetResRaidMarkInfo(guild_rank_value);
			
			int iFloor = 0;
			Json_waitUser[i].GetField(ref iFloor,  packet_string.leader_deathknight_floor);
			
			NetDataManager.WaitUserDatas.Add( item );
		}

		// Only the shared slot is cleared; the caller's list keeps the appended applicants.
		NetDataManager.WaitUserDatas = null;

		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}

}
