/// <summary>
/// Resource pooling settings: how many copies of an effect to precache per team.
/// </summary>
public class ResourceTable
{
    public enum ePreCachePool
    {
        None = 0,
        MinPerTeam_Low = 1,
        MinPerTeam_Mid = 3,
        MinPerTeam_High = 5
    }
}
