/// <summary>
/// A hero lent by a friend or guild member, placed in a friend slot of the party.
/// </summary>
public class FriendHeroInfo
{
    public enum EType
    {
        NONE,
        GAME_FREIND,
        GUILD
    }

    public EType type;
    public long ownerUID;
    public int heroIndex;
    public int slotNum;
    public HeroInfo hInfo;

    public static int CompareSlot(FriendHeroInfo lhs, FriendHeroInfo rhs)
    {
        return lhs.slotNum.CompareTo(rhs.slotNum);
    }
}

/// <summary>
/// Kinds of party friends.
/// </summary>
public static class Party
{
    public enum eFriendType
    {
        NONE,
        GAME_FRIEND,
        GUILD
    }
}

/// <summary>
/// The short form of a friend shown in pick lists: who, and the hero they show.
/// </summary>
public class FriendInfo_Simple
{
    public long uid;
    public int db_index;
    public string nickName = string.Empty;
    public int AccountLevel;
    public int heroIndex;
    public int heroGrade;
    public int heroLevel;
    public int heroDeathKnightLevel;
}

/// <summary>
/// An enemy or story unit to spawn: creature index, grade, level and skill level.
/// </summary>
public class NPCInfo : HeroInfo
{
    public int allSkillLevel;

    public NPCInfo(long InUID, long iResIndex) : base(InUID, (int)iResIndex) { }
    public NPCInfo(eNPC_TYPE type, int iResIndex) : base((long)type, iResIndex) { }

    /// <summary>Every skill of an NPC has the one level its spawn data gives.</summary>
    public override int GetSkillLevel(int index) { return allSkillLevel; }
}

/// <summary>
/// The leader hero of a party seen from outside (the enemy party's leader).
/// </summary>
public class HeroInfoMe
{
    public long lLeaderHeroSeq;

    public static implicit operator HeroInfoMe(EnemyPartyInfo party)
    {
        return party == null ? null : new HeroInfoMe { lLeaderHeroSeq = party.lLeaderHeroSeq };
    }
}

/// <summary>
/// A guild-war bot hero (from GuildWarDataStorage).
/// </summary>
[System.Serializable]
public class SGuildWarBot
{
    public long dummy_uid;
    public int hero_index;
    public int grade;
    public int level;
    public int power;
}

/// <summary>
/// A guild history line: its type and up to three values for the message.
/// </summary>
public class SGuildHistory
{
    public int history_type;
    public string make_time = string.Empty;
    public string value1 = string.Empty;
    public string value2 = string.Empty;
    public string value3 = string.Empty;
}

/// <summary>
/// A guild board post.
/// </summary>
public class SGuildPost
{
    public int write_index;
    public long user_seq;
    public string nickname = string.Empty;
    public int level;
    public int hero_index;
    public string text = string.Empty;
    public string write_time = string.Empty;
}

/// <summary>
/// A player waiting to join the guild.
/// </summary>
public class SGuildWaitUser
{
    public long uid;
    public int db_index;
    public string nickName = string.Empty;
    public int accountLevel;
    public int heroIndex;
    public int heroGrade;
    public int heroLevel;
    public byte ArenaRank;
    public byte RaidRank;
    public string ConnectTime = string.Empty;
}

/// <summary>
/// Personal raid states, named as the lobby reads them (the boss states of SBigBossInfo).
/// </summary>
public static class SPersonalRaid
{
    public static class eStatus { public const SBigBossInfo.eStatus None = SBigBossInfo.eStatus.None; }
}

/// <summary>
/// One guild's guild-war attacks against each other guild.
/// </summary>
public class GuildWarStatusInfo
{
    public class Record
    {
        public long guildSequence;
        public int attackCount;
        public int lootingStarCount;

        public void Clear()
        {
            guildSequence = 0;
            attackCount = 0;
            lootingStarCount = 0;
        }
    }

    public long guildSequence;
    public System.Collections.Generic.Dictionary<long, Record> records = new System.Collections.Generic.Dictionary<long, Record>();
}

/// <summary>
/// Pictorial book state of one hero group: awakenings seen, rewards taken (bit per awakening), and
/// the death knight's.
/// </summary>
public class PictorialBookData
{
    public int groupId;
    public int awakenState;
    public int reward;
    public bool isDeathKnightGet;
    public bool isDeathKnightReward;
}

/// <summary>
/// A Kakao chat room.
/// </summary>
public class KakaoChatInfo
{
    public long id;
    public string title = string.Empty;
    public int memberCount;

    public KakaoChatInfo(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsLong;
        title = node["title"].Value ?? string.Empty;
        memberCount = node["member_count"].AsInt;
    }
}

/// <summary>
/// A Kakao friend.
/// </summary>
public class KakaoFriendInfo
{
    public long id;
    public string uuid = string.Empty;
    public bool appRegistered;
    public bool allowedTalkMessaging;
    public bool isValidUser;
    public string nickname = string.Empty;

    public KakaoFriendInfo(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsLong;
        nickname = node["nickname"].Value ?? string.Empty;
        uuid = node["uuid"].Value ?? string.Empty;
        appRegistered = node["app_registered"].AsBool;
        allowedTalkMessaging = node["allowed_talk_messaging"].AsBool;
        // A friend the platform hands without a uuid can be neither invited nor messaged.
        isValidUser = uuid.Length > 0;
    }
}

/// <summary>
/// A Kakao friend who plays the game.
/// </summary>
public class KakaoGameFriend
{
    public long id;
}
