/// <summary>
/// Friend limits and timings.
/// </summary>
public static class ResFriendInfo
{
    public const int MaxFriendMember = 30;
    public const int MaxAcceptFriend = 30;
    public const int DailyDelete_Max = 5;
    public const int GetSelfHeartCount = 1;
    public const int FriendStoryCoolTime = 24;   // hours
}
