/*
 * Practice raid result. Opening also sends the practice end packet without a callback, and leaving
 * never sends a raid end packet.
 */
using UnityEngine;

public class UIResultWindow_RaidPractice : UIResultWindow_Raid
{
    public override void OpenUI(GameController_Raid InRaidController, Unit InUnitBoss, long[] InHeroSeqs)
    {
        base.OpenUI(InRaidController, InUnitBoss, InHeroSeqs);

        long iScore = System.Convert.ToInt64(InRaidController.fScore);

        NetWork_GuildRaidExerciseEnd Raid = (NetWork_GuildRaidExerciseEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDRAID_EXERCISE_END, null);
        Raid.Send(SceneController.MapInfo.Index, 0, iScore, InHeroSeqs, InUnitBoss.isDied ? 1 : 0);
    }

    protected override void RequestRaidEnd(int IsRetry, NetworkDelegate callback)
    {
        // Retry does nothing. The other buttons navigate at once through the success callback.
        if (IsRetry == 1) return;

        // 별도의 연습용 네트워크를 보내지 않는다.
        callback(ErrorCode.SUCCESS);
    }
}
