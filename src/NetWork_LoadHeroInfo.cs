/*
 * Reloads the hero roster. Send empties Heroes and DeathKnightHeroes, and Recv re-adds every entry
 * of HeroInfo, also putting heroes with a DeathKnightLevel above 0 into DeathKnightHeroes. The
 * tutorial party setup and the callback come after.
 */
using UnityEngine;

public class NetWork_LoadHeroInfo : NetWork_Base
{
	public NetWork_LoadHeroInfo()
	{
		packet_code = PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO;
	}

	public void Send()
	{
		// Both rosters are cleared at send time, so they stay empty until a successful response
		// refills them.
		Singleton<AccountInfo>.instance.Heroes.Clear();
		Singleton<AccountInfo>.instance.DeathKnightHeroes.Clear();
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
		JSONObject JsonHeroInfo = Jsonpcaket.GetField(packet_string.HeroInfo);
		for(int i = 0; i < JsonHeroInfo.Count; i++)
		{
			HeroInfo info = RecvNetData.ReadHeroData(JsonHeroInfo[i]);
			Singleton<AccountInfo>.instance.Heroes.Add(info.uid, info);
			if( info.DeathKnightLevel > 0 )
			{
				Singleton<AccountInfo>.instance.DeathKnightHeroes.Add(info.uid, info);
			}
		}
		
		// Tutorial party slots are set only after the roster has been rebuilt.
		if (TutorialManager.isTutorial)
		{
			Singleton<TutorialManager>.instance.SetFirstPartySlot();
		}
		
		if(netCallback != null)
		{
			netCallback((ErrorCode)iResult);
		}
		
		ClearData();
	}

}
