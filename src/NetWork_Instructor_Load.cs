using System;

/// <summary>
/// Loads the training (instructor) battles: the highest cleared level, the levels on offer and
/// each level's cooldown. Loaded once; a finished training battle clears bLoaded to reload.
/// </summary>
internal class NetWork_Instructor_Load : NetWork_Base
{
	public static bool bLoaded = false;

	public NetWork_Instructor_Load() { packet_code = PacketCode.COMM_PROTOCOL_INSTRUCTOR_LOAD; }

	public void Send()
	{
		if (bLoaded)
		{
			// Already in step with the server: answer from what is held.
			NetworkDelegate callback = netCallback;
			ClearData();
			if (callback != null)
				callback(ErrorCode.SUCCESS);
			return;
		}
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			ErrorResult((ErrorCode)result);
			return;
		}

		ArenaInfo arena = Singleton<AccountInfo>.instance.Arena;
		json.GetField(ref arena.iClearLevel, packet_string.clear_level);
		arena.ListInstructorBattle.Clear();
		arena.DicBattleCoolTime.Clear();
		JSONObject list = json.GetField(packet_string.instructor);
		for (int i = 0; list != null && i < list.Count; ++i)
		{
			int level = 0;
			list[i].GetField(ref level, packet_string.level);
			arena.ListInstructorBattle.Add(level);
			string time = string.Empty;
			DateTime dt;
			if (list[i].GetField(ref time, packet_string.cool_time) && DateTime.TryParse(time, out dt))
				arena.DicBattleCoolTime[level] = dt;
		}
		bLoaded = true;

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
