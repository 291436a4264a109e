/*
 * Static readers for blocks that many server replies share, each pulling named fields out of JSON
 * by packet_string keys. The currency, big boss and personal raid readers write straight into the
 * account, guild and raid objects of the AccountInfo singleton. The other readers build new
 * HeroInfo, EquipmentInfo, BuffInfo, FriendInfo and SProductInfo objects; RecvItem picks one by
 * item type, stores heroes and equipment in the account dictionaries and sends currency blocks to
 * the readers above. Every time field passes through one helper that parses the text and falls
 * back to a value each caller chooses.
 */
global using NetWork; // the replies name RecvNetData both with and without its namespace
using System;

namespace NetWork
{
    /// <summary>
    /// Readers of the blocks that many replies share: they fill AccountInfo (currencies, charges,
    /// personal raid, big boss) or build the infos (heroes, equipment, buffs, friends, products).
    /// </summary>
    public static class RecvNetData
    {
        /// <summary>
        /// Read from the singleton on every use, so the readers always write into the current
        /// account object.
        /// </summary>
        static Account account { get { return Singleton<AccountInfo>.instance.account; } }

        /// <summary>
        /// An empty or unparsable string gives the fallback; callers pass the current value to keep
        /// it, or DateTime.MinValue or DateTime.MaxValue for a time that is absent.
        /// </summary>
        static DateTime Time(JSONObject json, string name, DateTime fallback)
        {
            string str = string.Empty;
            DateTime time;
            json.GetField(ref str, name);
            return DateTime.TryParse(str, out time) ? time : fallback;
        }

        public static void ReadCrystalInfo(JSONObject json)
        {
            json.GetField(ref account.Crystal_Total, packet_string.crystal);
        }

        public static void ReadGameKeyInfo(JSONObject json)
        {
            json.GetField(ref account.GameKey, packet_string.key);
            // The fallback is the existing GameKeyTime, so a reply without a parsable key_time
            // keeps the old time.
            account.GameKeyTime = Time(json, packet_string.key_time, account.GameKeyTime);
        }

        public static void ReadBattleStoneInfo(JSONObject json)
        {
            json.GetField(ref account.BattleStone, packet_string.battle_stone);
            account.BattleStoneTime = Time(json, packet_string.battle_stone_time, account.BattleStoneTime);
        }

        /// <summary>The big boss that a battle found or summoned, when the reply names one.</summary>
        public static void ReadBigBossBattleNoti(JSONObject json)
        {
            JSONObject boss = json.GetField(packet_string.bossinfo);
            // A reply without a bossinfo block leaves the guild's big boss info untouched.
            if (boss == null)
                return;
            SBigBossInfo info = Singleton<AccountInfo>.instance.guild.BigBossInfo;
            int status = 0;
            boss.GetField(ref status, packet_string.boss_status);
            // The integer is cast to eStatus with no range check.
            info.Status = (SBigBossInfo.eStatus)status;
            boss.GetField(ref info.iBossIndex, packet_string.boss_index);
            boss.GetField(ref info.iContinent, packet_string.boss_zone);
            info.DtTime = Time(boss, packet_string.time, info.DtTime);
        }

        /// <summary>Returns the personal raid state (0: none).</summary>
        public static int ReadPersonalRaid_StateInfo(JSONObject json)
        {
            int status = 0;
            json.GetField(ref status, packet_string.boss_status);
            // The status is stored even when it is 0, and also returned so the caller can branch
            // on it.
            Singleton<AccountInfo>.instance.PersonalRaid.Status = (SBigBossInfo.eStatus)status;
            return status;
        }

        public static void ReadPersonalRaid_PlayInfo(JSONObject json)
        {
            PersonalRaidInfo raid = Singleton<AccountInfo>.instance.PersonalRaid;
            int boss = 0;
            json.GetField(ref boss, packet_string.boss_index);
            raid.iBossIndex = boss;
            // A missing or unparsable end_time gives DateTime.MaxValue rather than keeping the old
            // end time.
            raid.DtEndTime = Time(json, packet_string.end_time, DateTime.MaxValue);
        }

        public static void ReadKavalaData(JSONObject json, out int index, out int value)
        {
            // Both outputs start at 0 so they are assigned on every path; value comes from the
            // level key.
            index = 0;
            value = 0;
            json.GetField(ref index, packet_string.index);
            json.GetField(ref value, packet_string.level);
        }

        public static HeroInfo ReadHeroData(JSONObject json)
        {
            long seq = 0;
            int index = 0, iTemp = 0;
            json.GetField(ref seq, packet_string.hero_seq);
            json.GetField(ref index, packet_string.hero_index);
            HeroInfo hero = new HeroInfo(seq, index);
            // iTemp is shared across fields, but each assignment runs only when its own GetField
            // returns true, so the constructor's values stay for fields the reply leaves out.
            if (json.GetField(ref iTemp, packet_string.grade)) hero.grade = iTemp;
            if (json.GetField(ref iTemp, packet_string.level)) hero.level = iTemp;
            if (json.GetField(ref iTemp, packet_string.exp)) hero.exp = iTemp;
            if (json.GetField(ref iTemp, packet_string.trans)) hero.transcendLevel = iTemp;
            if (json.GetField(ref iTemp, packet_string.skill_point)) hero.skillPoint = iTemp;
            if (json.GetField(ref iTemp, packet_string.deathknight_floor)) hero.DeathKnightLevel = iTemp;
            if (json.GetField(ref iTemp, packet_string.hold)) hero.IsHoldHero = iTemp > 0;
            // array_skill_level_1..4 are the levels of the creature's four normal skills, as the evolution reply gives them.
            int[] levels = new int[4];
            // Keys are array_skill_level_ formatted with 1 to 4; the levels start at 0.
            for (int i = 0; i < levels.Length; i++)
                json.GetField(ref levels[i], string.Format(packet_string.array_skill_level_, i + 1));
            int ultimate = 0;
            json.GetField(ref ultimate, packet_string.after_ultimateskill_level);
            hero.ApplySkillLevel(levels, ultimate);
            return hero;
        }

        public static EquipmentInfo ReadItemData(JSONObject json)
        {
            long seq = 0;
            int index = 0, iTemp = 0;
            float fTemp = 0f;
            json.GetField(ref seq, packet_string.item_seq);
            json.GetField(ref index, packet_string.item_index);
            EquipmentInfo item = new EquipmentInfo(seq, index);
            if (json.GetField(ref iTemp, packet_string.item_enchant)) item.enchant = iTemp;
            if (json.GetField(ref iTemp, packet_string.seal)) item.isSeal = iTemp > 0;
            if (json.GetField(ref iTemp, packet_string.hold)) item.isHold = iTemp > 0;
            if (json.GetField(ref iTemp, packet_string.equip_slot)) item.isEquip = iTemp > 0;
            json.GetField(ref item.iSub_Value, packet_string.sub_value);
            // The main option is set only when both its type and its value were read.
            if (json.GetField(ref iTemp, packet_string.option_type_main) && json.GetField(ref fTemp, packet_string.option_value_main))
                item.GetMainOption().SetOptionValue(iTemp, fTemp);
            // Bonus options are read from 1 upward and stop at the first missing type or value:
            // with options 1 and 2 present and 3 absent, only slots 0 and 1 are set and an option
            // 4 is not read.
            for (int i = 0; i < EquipmentInfo.NumBonusOption && json.GetField(ref iTemp, string.Format(packet_string.array_option_type_, i + 1))
                && json.GetField(ref fTemp, string.Format(packet_string.array_option_value_, i + 1)); i++)
                item.GetBonusOption(i).SetOptionValue(iTemp, fTemp);
            int spell = 0;
            // The spell option is set only when spell_index is read and above 0 and both
            // option_type and spell_value are read.
            if (json.GetField(ref spell, packet_string.spell_index) && spell > 0 && json.GetField(ref iTemp, packet_string.option_type) && json.GetField(ref fTemp, packet_string.spell_value))
                item.SetSpellOption(spell, iTemp, fTemp);
            return item;
        }

        public static BuffInfo ReadBuffData(JSONObject json)
        {
            long seq = 0;
            int index = 0, buff = 0;
            json.GetField(ref seq, packet_string.item_seq);
            json.GetField(ref index, packet_string.item_index);
            json.GetField(ref buff, packet_string.index);
            BuffInfo info = new BuffInfo(seq, index, buff);
            // A buff without a parsable end_time gets DateTime.MaxValue.
            info.DtEndTime = Time(json, packet_string.end_time, DateTime.MaxValue);
            return info;
        }

        /// <summary>An item the player received: heroes and equipment join the account; counts add to it.</summary>
        public static ItemInfo RecvItem(ResItem.eType type, JSONObject json)
        {
            // A null or JSON-null block returns null and changes nothing.
            if (json == null || json.IsNull)
                return null;
            AccountInfo info = Singleton<AccountInfo>.instance;
            switch (type)
            {
                case ResItem.eType.Hero:
                    HeroInfo hero = ReadHeroData(json);
                    // The indexer replaces any entry with the same uid instead of throwing.
                    info.Heroes[hero.uid] = hero;
                    return hero;
                case ResItem.eType.Item:
                    EquipmentInfo item = ReadItemData(json);
                    // Only received equipment is flagged new; received heroes are not.
                    item.isNew = true;
                    info.Items[item.uid] = item;
                    return item;
            }
            // For every other type only the index and count are read for the result; crystal and
            // paid crystal both refresh Crystal_Total, and types not listed leave the account
            // unchanged.
            int index = 0, count = 0;
            json.GetField(ref index, packet_string.item_index);
            json.GetField(ref count, packet_string.item_count);
            switch (type)
            {
                case ResItem.eType.Crystal: case ResItem.eType.Crystal_paid: ReadCrystalInfo(json); break;
                case ResItem.eType.Gold: json.GetField(ref info.account.Gold, packet_string.gold); break;
                case ResItem.eType.Key: ReadGameKeyInfo(json); break;
                case ResItem.eType.Heart: json.GetField(ref info.account.Heart, packet_string.heart); break;
                case ResItem.eType.BattleStone: ReadBattleStoneInfo(json); break;
            }
            // The result has uid 0, carries the count in iSub_Value and is not added to the
            // account.
            ItemInfo result = new ItemInfo(0, index);
            result.iSub_Value = count;
            return result;
        }

        public static FriendInfo ReadFriendList(JSONObject json)
        {
            FriendInfo friend = new FriendInfo();
            json.GetField(ref friend.uid, packet_string.user_seq);
            json.GetField(ref friend.db_index, packet_string.db_index);
            json.GetField(ref friend.nickName, packet_string.nickname);
            json.GetField(ref friend.AccountLevel, packet_string.level);
            json.GetField(ref friend.heroSeq, packet_string.leader_hero_seq);
            json.GetField(ref friend.heroIndex, packet_string.leader_hero_index);
            json.GetField(ref friend.heroGrade, packet_string.leader_hero_grade);
            json.GetField(ref friend.heroLevel, packet_string.leader_hero_level);
            json.GetField(ref friend.heroTranscendLevel, packet_string.leader_hero_trans);
            json.GetField(ref friend.heroDeathKnightLevel, packet_string.leader_deathknight_floor);
            // An entry whose user_seq stays 0 gives null instead of a FriendInfo.
            return friend.uid == 0 ? null : friend;
        }

        /// <summary>
        /// Fills the caller's existing object in place; a missing or unparsable last_login_time
        /// becomes DateTime.MinValue.
        /// </summary>
        public static void ReadFriendInfo_Other(JSONObject json, ref FriendInfo_Other friend)
        {
            json.GetField(ref friend.uid, packet_string.user_seq);
            json.GetField(ref friend.db_index, packet_string.db_index);
            json.GetField(ref friend.nickName, packet_string.nickname);
            json.GetField(ref friend.AccountLevel, packet_string.level);
            json.GetField(ref friend.heroIndex, packet_string.leader_hero_index);
            friend.LastConnectTime = Time(json, packet_string.last_login_time, DateTime.MinValue);
        }

        public static SProductInfo ReadShopProductInfo(JSONObject json)
        {
            SProductInfo info = new SProductInfo();
            int iTemp = 0;
            json.GetField(ref info.iProductID, packet_string.index);
            json.GetField(ref info.iBuyCount, packet_string.count);
            json.GetField(ref info.iMaxCount, packet_string.max_count);
            json.GetField(ref info.fPrice, packet_string.price);
            // The discount price starts equal to the full price.
            info.fDiscountPrice = info.fPrice;
            if (json.GetField(ref iTemp, packet_string.is_free)) info.bFree = iTemp > 0;
            info.CoolTime = Time(json, packet_string.end_time, DateTime.MinValue);
            info.resShop = Singleton<ResourceManager>.instance.GetResShop(info.iProductID);
            // A product with no shop resource row gives null.
            return info.resShop == null ? null : info;
        }

        /// <summary>The event hero combines on offer: their period and event id.</summary>
        public static void ReadEventHeroCombine(JSONObject json)
        {
            JSONObject events = json.GetField(packet_string.event_info);
            // A reply without event_info skips the loop; each event passes its own start, falling
            // back to DateTime.MinValue, and its own end, falling back to DateTime.MaxValue.
            for (int i = 0; events != null && i < events.Count; i++)
            {
                int eventId = 0;
                events[i].GetField(ref eventId, packet_string.event_id);
                Singleton<AccountInfo>.instance.HeroCombineEx.EventHeroCombineGroupInfo.SetData(ResHeroCombineItem.EDataType.Event,
                    Time(events[i], packet_string.start_time, DateTime.MinValue), Time(events[i], packet_string.end_time, DateTime.MaxValue), eventId);
            }
        }
    }
}
