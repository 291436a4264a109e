/// <summary>Records a finished tutorial step; a step's reward comes back as rewardables.</summary>
internal class NewWork_CompleteTutorial : NetWork_Base
{
	public NewWork_CompleteTutorial() { packet_code = PacketCode.COMM_PROTOCOL_COMPLETE_TUTORIAL; }

	public void Send(int tutorial_index)
	{
		packet.Add(packet_string.tutorial, tutorial_index);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject json = JSONObject.Create(Packet);
		int result = 0;
		json.GetField(ref result, packet_string.result);
		if (result != 0)
		{
			// A nonzero result returns before the rewards, the callback and ClearData.
			ErrorResult((ErrorCode)result);
			return;
		}

		// Rewards are added before the callback, so the caller already sees the updated account
		// goods.
		Singleton<AccountInfo>.instance.AddRewardables(json);

		if (netCallback != null)
			netCallback((ErrorCode)result);
		ClearData();
	}
}
