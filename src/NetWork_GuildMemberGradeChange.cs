/*
 * Changes a guild member's grade. Send resets ChangedGrade to NONE and sends the guild uid, the
 * member's target_seq and target_db_index, and the requested grade. On success Recv stores the
 * grade the server reports for the target in ChangedGrade before calling back, so the callback can
 * read it.
 */
using UnityEngine;

class NetWork_GuildMemberGradeChange : NetWork_Base
{

    public NetWork_GuildMemberGradeChange() : base()
    {
        packet_code = PacketCode.COMM_PROTOCOL_GUILD_MEMBERGRADE_CHANGE;
    }

    public void Send(long target_seq, int target_db_index, int change_grade)
    {
        this.ChangedGrade = GuildInfo.eMemberGrade.NONE;

        packet.Add(packet_string.guild_seq, Singleton<AccountInfo>.instance.guild.uid);
        packet.Add(packet_string.target_seq, target_seq);
        packet.Add(packet_string.target_db_index, target_db_index);
        packet.Add(packet_string.change_grade, change_grade);

        Singleton<NetWorkObject>.instance.Send(this);
    }

    public override void Recv(string Packet)
    {
        JSONObject json = JSONObject.Create(Packet);

        int result = 0;
        json.GetField(ref result, packet_string.result);
        if (result != (int)ErrorCode.ERROR_SUCCESS)
        {
            ErrorResult((ErrorCode)result);
            return;
        }

        int user_grade = 0;
        int target_grade = 0;
        json.GetField(ref user_grade, packet_string.user_grade);
        json.GetField(ref target_grade, packet_string.target_grade);

        this.ChangedGrade = (GuildInfo.eMemberGrade)target_grade;

        if (netCallback != null)
            netCallback((ErrorCode)result);

        ClearData();
    }


    /// <summary>
    /// Stays NONE from Send until a successful reply; after an error it remains NONE.
    /// </summary>
    public GuildInfo.eMemberGrade ChangedGrade;
}
