/*
 * Keeps message, guild reward, attendance and invite reward tables on a Unity component. The two
 * setters replace the attendance array and the invite reward record from lists built elsewhere.
 * The other two arrays have no setter in this class.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ResAttendanceData
{
    public enum eAttendanceType
    {
        Basic,
        New,
        Return
    }

    public eAttendanceType attendType;
    public int day;
    public int msgIndex;
}

[System.Serializable]
public class ResKakaoInviteRewardData
{
    public int number;
    public int msgIndex;
}

[System.Serializable]
public class ResKakaoRewardData
{
    public int FriendRewardPer;
    public int GroupRewardPer;
    public ResKakaoInviteRewardData[] KakaoInviteRewardData;
}

public class MessageDataStorage : MonoBehaviour
{
    public ResMessage[] MessageData;
    public ResGuildReward[] GuildRewardData;
    public ResAttendanceData[] AttendanceData;
    public ResKakaoRewardData KakaoRewardData;

    /// <summary>
    /// Allocates an array sized to the list and copies its elements in order, so a list of 3 gives
    /// a 3-slot array; a null list throws.
    /// </summary>
    public void SetAttendanceData(List<ResAttendanceData> inData)
    {
        AttendanceData = null;

        AttendanceData = new ResAttendanceData[inData.Count];
        for (int i = 0; i < inData.Count; ++i)
        {
            AttendanceData[i] = inData[i];
        }
    }

    public void SetKakaoRewardData(ResKakaoRewardData inData1, List<ResKakaoInviteRewardData> inData2)
    {
        KakaoRewardData = null;
        KakaoRewardData = new ResKakaoRewardData();

        // KakaoRewardData becomes the caller's own inData1 object, so writing the invite array
        // below also changes that object. A null inData1 throws at the next line.
        KakaoRewardData = inData1;
        KakaoRewardData.KakaoInviteRewardData = new ResKakaoInviteRewardData[inData2.Count];
        for(int i = 0; i < inData2.Count; ++i)
        {
            KakaoRewardData.KakaoInviteRewardData[i] = inData2[i];
        }

    }
}
