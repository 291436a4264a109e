/// <summary>
/// Holds one guild member's guild war request data: identity, account level, hero, attack count,
/// power and defence party. is_invalide_party is true when the party is null or has fewer than ten
/// heroes.
/// </summary>
public class GuildWarRequestMember
{
    public long uid;
    public string name;
    public int account_level;
    public int hero_index;
    public int last_atk_count;
    public int power;
    public GuildWarRequestMember.DefenceHeroInfo[] DefenceParty;

    public bool is_invalide_party
    {
        get
        {
            return this.DefenceParty == null || this.DefenceParty.Length < 10;
        }
    }

    public struct DefenceHeroInfo
    {
        public int index;
        public int grade;
        public int level;
        public bool is_leader;
        public int deathknightLevel;
        public int slot;
    }
}
