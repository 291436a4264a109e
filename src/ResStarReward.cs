/// <summary>
/// 스타 조각 보상 정보
/// </summary>
public class ResStarReward
{
    public int						iStarCount;
    public int						iRewardIndex;
    public bool						bRecvReward;
}
