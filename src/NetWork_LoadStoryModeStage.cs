/*
 * Loads story mode progress. On success it sets the easy-mode stage from info.last_stage. Then,
 * for each entry in info.data, it marks the normal, hard and hell maps as cleared through
 * SetStageClearInfo, and finally fires the callback.
 */
using UnityEngine;

class NetWork_LoadStoryModeStage : NetWork_Base
{
	public NetWork_LoadStoryModeStage()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_STORYMODE_STAGE;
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
		
		JSONObject jsonInfo = jsonRecv.GetField( packet_string.info );
		
		int mapIndex = 0;
		// last_stage is read from the nested info object, not from the top level of the reply.
		jsonInfo.GetField(ref mapIndex, packet_string.last_stage);

		Singleton<AccountInfo>.instance.stage.SetEasyStage( mapIndex );

		JSONObject jsonData = jsonInfo.GetField( packet_string.data );

		// The per-difficulty data is optional; without it only the easy stage is updated.
		if(jsonData != null)
		{
			for(int i=0; i<jsonData.Count; i++)		//현재 누적 정보
			{
				int stageNormalMapIndex = 0;
				int stageHardMapIndex = 0;
				int stageHellMapIndex = 0;

				jsonData[i].GetField( ref stageNormalMapIndex , packet_string.last_stage_M );
				jsonData[i].GetField( ref stageHardMapIndex , packet_string.last_stage_H );
				jsonData[i].GetField( ref stageHellMapIndex , packet_string.last_stage_Hell );

				// Each difficulty is resolved on its own. An index that GetResMap can't resolve
				// returns null and is skipped without affecting the other two difficulties.
				ResMap resMap = null;

				resMap = Singleton<ResourceManager>.instance.GetResMap(stageNormalMapIndex);
				if(null != resMap)
				{
					Singleton<AccountInfo>.instance.stage.SetStageClearInfo(resMap);
				}

				resMap = Singleton<ResourceManager>.instance.GetResMap(stageHardMapIndex);
				if(null != resMap)
				{
					Singleton<AccountInfo>.instance.stage.SetStageClearInfo(resMap);
				}

				resMap = Singleton<ResourceManager>.instance.GetResMap(stageHellMapIndex);
				if(null != resMap)
				{
					Singleton<AccountInfo>.instance.stage.SetStageClearInfo(resMap);
				}
			}
		}

		if(netCallback != null)
		{
			netCallback((ErrorCode)nNetResult);
		}
		ClearData();
	}
}
