/*
 * Collects game-wide constants, lookup tables and static helpers: enum definitions, race-based
 * combat bonus lookups, builders for localized and formatted display text, sprite-name mappers,
 * the language preference, and a global log callback that reports errors and shuts the game down.
 * Most string helpers clear and reuse the single static stringBuilder, and the diagnostic code
 * shares sharedSB, so each result must be turned into a string before another helper runs, and
 * these helpers must not run concurrently. InitLanguage or SetLanguage sets Localization.language,
 * which every localized lookup below reads. LogCallback_Exception reports only the first
 * unfiltered error of a run because the static bError latch stays set.
 */
using System;
using System.Text;
using System.Reflection;
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Utility
{
    public class Game
    {
        #region DEFINE

        /// <summary>
        /// Values are Unity layer indices from 5 to 17; GetCustomLayerMask shifts 1 left by each
        /// value, so the layers in the project settings must use these same indices.
        /// </summary>
        public enum ECustomLayer
        {
            PickableObject = 8,
            UI = 5,
            NGUI = 9,
            Unit = 10,
            Navi = 11,
            SelectUnit = 12,
            Camera = 13,
            UnitBarrier = 14,
            LOD1 = 15,
            LOD2 = 16,
            Glow = 17,
        }

        /// <summary>
        /// None (-1) marks the absence of a status and Max (42) equals the number of real statuses
        /// 0 through 41, so Max can size arrays indexed by status.
        /// </summary>
        public enum EItemStatus
        {
            None = -1,
            Attack = 0,
            Defence = 1,
            HP = 2,
            Critical = 3,
            CriticalRate = 4,
            AttackSpeed = 5,
            HPRegen = 6,
            Fightback = 7,
            Dodge = 8,
            BloodSuck = 9,
            Blind = 10,
            CriticalDecrease = 11,
            CriticalHp = 12,
            CriticalRateDecrease = 13,
            DamageHP = 14,
            Healing = 15,
            Immune = 16,
            ImmuneAttack = 17,
            ImmuneDecrease = 18,
            Invincible = 19,
            MeleeDecrease = 20,
            Move = 21,
            Paralysis = 22,
            Penetration = 23,
            PoisonDamage = 24,
            RangeDecrease = 25,
            Stun = 26,
            Target = 27,
            ThunderDamage = 28,
            DodgeHP = 29,
            Reflect = 30,
            Bleeding = 31,
            Fascinated = 32,
            MaxHP = 33,
            BossDamageUP = 34,
            RemoveBuffOfEnemy = 35,
            Seal = 36,
            Curse = 37,
            BossDamagedDown = 38,
            DistempResistance = 39,
            DebuffResistance = 40,
            PenetrationDecrease = 41,
            Max = 42,
        }

        /// <summary>
        /// Each language is a single bit, so values can be combined; All is 63, the sum
        /// 1+2+4+8+16+32 of the six language bits.
        /// </summary>
        [Flags]
        public enum eLanguage
        {
            None = 0,
            English = 1,
            Thai = 2,
            ChineseSimplified = 4,
            Korean = 8,
            Japanese = 16,
            ChineseTraditional = 32,
            All = 63,
        }

        public enum eDifficulty { NONE = 0, EASY = 1, NORMAL = 2, HARD = 3, HELL = 4 }

        public const int NormalAreaNum = 3;
        public const int Max_Area = 3;
        public const int Max_Area_HeroDungeon = 7;

        public const int ItemMaxEnchant = 20;
        public const int ItemMaxGrade = 6;

        /// <summary>
        /// Max (6) equals the number of real purchase types and can be used as a count or as an end
        /// sentinel.
        /// </summary>
        public enum EPurcahseType
        {
            Normal = 0, // 일반상품
            Gift = 1, // 선물상품
            Package0 = 2, // 패키지상품0
            Package1 = 3, // 패키지상품1
            Package2 = 4, // 패키지상품2
            Monthly = 5, // 월정액
            Max = 6,
        }

        /// <summary>
        /// The lowercase members 0 to 4 are the ones GetButtonColorSprite turns into sprite names;
        /// END is 5, so Blue and OptionOff get 6 and 7 and map to an empty sprite name there.
        /// </summary>
        public enum eButtonColor
        {
            blue = 0,
            brown = 1,
            gray = 2,
            green = 3,
            red = 4,
            END = 5,
            Blue, OptionOff,
        }

        public const int HeroMaxGrade = 6;
        public const int HeroAwakenCount = 4;

        /// <summary>
        /// 주문서 최대 진화단계
        /// </summary>
        public const int SpellMaxGrade = 6;

        /// <summary>
        /// 카발라 아이템 최대 레벨
        /// </summary>
        public const int MaxKabbalahLevel = 20;

        /// <summary>
        /// 카발라 아이템 최대 카테고리 수
        /// </summary>
        public const int MaxKabbalahCategory = 7;

        /// <summary>
        /// 계정 인챈트 카테고리 총개수
        /// </summary>
        public const int AccountEnchantCategory = 6;

        /// <summary>
        /// 길드전 최대 스타 획득 수
        /// </summary>
        public const int MaxGuildWarGetStar = 3;

        /// <summary>
        /// 스토리 파티는 최대 4
        /// </summary>
        public const int StoryMaxParty = 4;

        /// <summary>
        /// 별 던전 최대 파티 수
        /// </summary>
        public const int StarDungeonMaxParty = 5;

        /// <summary>
        /// 보스 레이드 파티 최대 수
        /// </summary>
        public const int BigBossMaxParty = 5;

        /// <summary>
        /// 길드 레이드 최대 파티 수
        /// </summary>
        public const int GuildRaidMaxParty = 4;

        /// <summary>
        /// 길드 레이드 파티별 출전 가능한 길드원 수
        /// </summary>
        public const int GuildRaidMaxMembers = 3;

        /// <summary>
        /// 아레나 파티는 최대 5
        /// </summary>
        public const int ArenaMaxParty = 5;

        /// <summary>
        /// 아레나 컵 파티는 최대 7(대장 포함 7)
        /// </summary>
        public const int ArenaCupMaxParty = 7;

        /// <summary>
        /// 아레나 컵 히든 파티는 최대 2
        /// </summary>
        public const int ArenaCupMaxHiddenParty = 2;

        /// <summary>
        /// 보물 던전 파티
        /// </summary>
        public const int TreasureDungeonMaxParty = 5;

        /// <summary>
        /// 개인 레이드 파티
        /// </summary>
        public const int PersonalRaidMaxParty = 5;

        /// <summary>
        /// 길드전 최대 파티 수
        /// </summary>
        public const int GuildWarMaxParty = 10;

        /// <summary>
        /// 최대 밴 가능 수
        /// </summary>
        public const int ArenaCupMaxBanHero = 2;

        public const int MaxHeroDGTimePowerStep = 6;

        #region Arena
        public const int ArenaMapIndex = 9001;
        public const int ArenaCupMapIndex = 9002;

        /// <summary>
        /// 아레나 플레이 비용
        /// </summary>
        public const int ArenaPlayCost = 1;

        /// <summary>
        /// 아레나 최대 영역수 (공개되어 있는 수)
        /// </summary>
        public const int ArenaMaxArea = 1;

        /// <summary>
        /// 1개 영역당 최대 인원 수
        /// </summary>
        public const int ArenaInstructorMax = 10;

        /// <summary>
        /// 레이드 최대 등수
        /// </summary>
        public const int RaidMaxRank = 30;

        /// <summary>
        /// 리더보드 등수 보상 범위 갯수(1~3, 4~10 ... 까지 적용)
        /// </summary>
        public const int RaidRankRangeCount = 3;

        #endregion

        /// <summary>
        /// Seven protected float entries, the same length as the grade-indexed race tables below;
        /// values are wrapped in CryptoFloat rather than stored as plain floats.
        /// </summary>
        public static CryptoFloat[] TableByRace_IncDamage = new CryptoFloat[]
		{
			new CryptoFloat("incD0", 0.05f),
			new CryptoFloat("incD1", 0.05f),
			new CryptoFloat("incD2", 0.10f),
			new CryptoFloat("incD3", 0.15f),
			new CryptoFloat("incD4", 0.20f),
			new CryptoFloat("incD5", 0.25f),
			new CryptoFloat("incD6", 0.30f),
		};

        /// <summary>
        /// Seven protected float entries, one per index 0 to 6, paired with TableByRace_IncDamage.
        /// </summary>
        public static CryptoFloat[] TableByRace_DecDamage = new CryptoFloat[]
		{
			new CryptoFloat("decD0", 0.02f),
			new CryptoFloat("decD1", 0.02f),
			new CryptoFloat("decD2", 0.04f),
			new CryptoFloat("decD3", 0.06f),
			new CryptoFloat("decD4", 0.08f),
			new CryptoFloat("decD5", 0.10f),
			new CryptoFloat("decD6", 0.12f),
		};

        /// <summary>
        /// 공격이 디버프 성공되기 위해 추가적으로 상승되는 값
        /// </summary>
        public static float[] TableByRace_IncDebuffHitRating = new float[]
		{
			0.03f,
			0.03f,
			0.06f,
			0.09f,
			0.12f,
			0.15f,
			0.18f,
		};

        /// <summary>
        /// 방어가 디버프를 방어하기 위해 추가적으로 상승되는 값
        /// </summary>
        public static float[] TableByRace_IncResistDebuffHitRating = new float[]
		{
			0.03f,
			0.03f,
			0.06f,
			0.09f,
			0.12f,
			0.15f,
			0.18f,
		};

        /// <summary>
        /// 공격이 명중되기 위해 추가적으로 상승되는 값
        /// </summary>
        public static float[] TableByRace_IncHitRating = new float[]
		{
			0.03f,
			0.03f,
			0.06f,
			0.09f,
			0.12f,
			0.15f,
			0.18f,
		};

        /// <summary>
        /// 방어가 회피되기 위해 추가적으로 상승되는 값
        /// </summary>
        public static float[] TableByRace_IncEvasionRating = new float[]
		{
			0.03f,
			0.03f,
			0.06f,
			0.09f,
			0.12f,
			0.15f,
			0.18f,
		};

        /// <summary>
        /// 진화시 최대 Lv
        /// 이 테이블 값을 여기에 바로 수정하지 마세요!!
        /// DataConverting.cs의  DataConverting_Character() 함수 참고해서 바꿔주세요!!
        /// </summary>
        public static int HeroTranscendMaxLevel = 10;

        /// <summary>
        /// 진화시 최대 Lv
        /// 이 테이블 값을 여기에 바로 수정하지 마세요!!
        /// DataConverting.cs의  DataConverting_Character() 함수 참고해서 바꿔주세요!!
        /// </summary>
        public static int HeroDeathKnightMaxLevel = 11;

        /// <summary>
        /// Six increasing level caps, one for each of the HeroMaxGrade (6) grades.
        /// </summary>
        public static readonly int[] HeroMaxLevel = new int[] { 10, 20, 30, 40, 50, 60 };

        public static readonly int HeroSkillMaxLevel = 30;
        public static readonly int LeaderSkillMaxPoint = 4;
        public static int ExpandEquipSlotCost = 500;
        public static eConsumeType ExpandEquipSlotConsumeType = eConsumeType.Crystal;

        public static readonly float HitEffectInterval = 0.8f;

        /// <summary>
        /// 스탯숙련 슬롯개수
        /// </summary>
        public static int StatMasterySlotCount = 5;

        /// <summary>
        /// 스탯숙련 한번에 뽑을 수 있는 개수
        /// </summary>
        public static int StatMasteryLotteryCount = 3;

        /// <summary>
        /// 개인 레이드 최대 클리어 횟수
        /// </summary>
        public static int PersonalRaidMaxClearCount = 19;

        #endregion

        #region Static variable
        /// <summary>
        /// Set only through InitLanguage and SetLanguage, always from the value just stored in
        /// PlayerPrefs, so it mirrors the saved preference.
        /// </summary>
        public static eLanguage LanguageConfig;

        /// <summary>
        /// Shared buffer for the larger diagnostic texts (SendAsmInfos, LogCallback_Exception) and
        /// for GetMapName; every user clears it before writing.
        /// </summary>
        public static StringBuilder sharedSB = new StringBuilder();
        /// <summary>
        /// Tracks the assembly-load handlers this class attached so ClearALoadEventHandler can
        /// detach exactly those.
        /// </summary>
        static List<AssemblyLoadEventHandler> alehs = new List<AssemblyLoadEventHandler>();

        /// <summary>
        /// One MD5 instance reused by every GetMD5 call instead of creating a provider each time.
        /// </summary>
        static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        /// <summary>
        /// Shared by nearly every formatting helper: each one sets Length to 0, builds, and returns
        /// ToString(), so helpers that call another helper mid-build depend on that helper leaving
        /// the buffer empty.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Cached yield instructions so coroutines can yield these delays without allocating a new
        /// WaitForSeconds each time.
        /// </summary>
        public static readonly WaitForSeconds WaitSeconds_0_2 = new WaitForSeconds(0.2f);
        public static readonly WaitForSeconds WaitSeconds_1 = new WaitForSeconds(1f);

        public static System.DateTime DBTimeMinValue = new System.DateTime(1900, 1, 1, 0, 0, 0);
        #endregion

        #region String variable
        public static readonly char stringSpace = ' ';
        public static readonly char stringComma = ',';
        public static readonly char stringColon = ':';
        public static readonly char stringReturn = '\n';
        public static readonly char stringBar = '-';
        public static readonly string stringPlus = "+";
		public static readonly string stringLevel = "Lv.";
		public static readonly string stringMAX = "MAX";	// 최고 레벨을 나타낼 때 사용.
		public static readonly string stringMAX_color = "[92FF01]MAX";	// 최고 레벨을 나타낼 때 사용.
        public static readonly string endColor = "[-]";
        public static readonly string startItalic = "[i]";
        public static readonly string endItalic = "[/i]";

        private const string slot_bg_string_key = "Slot_BG_";
        private const string slot_line_string_key = "Slot_Line_";
        private const string hero_class_string_key = "HeroClass_";
        private const string class_name_string_key = "eClass";
        private const string battle_star_q_string_key = "battle_star_Q_{0:D2}";
        private const string battle_star_string_key = "battle_star_{0:D2}";
        private const string battle_star_b_string_key = "battle_star_B_{0:D2}";
        private const string battle_star_v_string_key = "battle_star_V_{0:D2}";
        private const string battle_star_r_string_key = "battle_star_R_{0:D2}";
        /// <summary>
        /// Color tags used by GetHeroNameColor, indexed by awaken level 0 to 3; each wrapped name
        /// is closed with endColor.
        /// </summary>
        private const string hero_awken_0 = "[FFFF58]";
        private const string hero_awken_1 = "[0871E1]";
        private const string hero_awken_2 = "[F538FF]";
        private const string hero_awken_3 = "[FF4F21]";
        #endregion

        //레이드 등수 메달
        public static readonly string[] RaidMedals = { "ui_medal_06", "ui_medal_05", "ui_medal_04", "ui_medal_03", "ui_medal_02", "ui_medal_01" };

        //레이드 채팅 심볼
        public static readonly char[] RaidRanks_Chat = {'ᅗ', '▦', 'ᆁ', 'ᆂ', 'ᆃ', 'ᆄ', 'ᆅ', 'ᆆ', 'ᆇ', 'ᆋ'
            , 'ᆌ', 'ᆍ', 'ᆒ', 'ᆓ', 'ᆗ', 'ᆘ', 'ᆙ', 'ᆟ', 'ᆠ', 'ᆡ'
            , 'ᇏ', 'ᇐ', 'ᇑ', 'ᇒ', 'ᇓ', 'ᇔ', 'ᇕ', '⅓', '⅔', '⅛'
        };

        //아레나 등급 채팅 심볼
        public static readonly char[] ArenaGrades_Chat = {'┤', '┥', '┦', '┧', '┨', '┩', '┪', '┫'
            , '┬', '┭', '┮', '┯', '┰', '┱', '┲', '┳'
            , '┴', '┵', '┶'
        };

		/// <summary>
		/// Maps an equipment slot to its localized name using the slot's own localization key;
		/// slots not listed return an empty string.
		/// </summary>
		public static string GetLocItemSlot(eITEMSLOT InSlot)
		{
			switch(InSlot)
			{
				case eITEMSLOT.EARRING:		return Localization.Get("Earring");
				case eITEMSLOT.NECKLACE:	return Localization.Get("Necklace");
				case eITEMSLOT.RING:		return Localization.Get("Ring");
				case eITEMSLOT.BELT:		return Localization.Get("Belt");
				case eITEMSLOT.BROOCH:		return Localization.Get("Brooch");
				case eITEMSLOT.ROYALSEAL:	return Localization.Get("Royalseal");
				case eITEMSLOT.CROWN:		return Localization.Get("Crown");
                case eITEMSLOT.INSIGNIA:	return Localization.Get("Insignia");
            }

			return string.Empty;
		}

        public static string GetIntroMoviePath()
        {
            string url = Singleton<VersionChecker>.instance.introURL;
            if (string.IsNullOrEmpty(url))
                return string.Empty;

            // Only the first two parts matter; any parts after the second are ignored.
            string[] urlParams = url.Split('|');
            if (urlParams.Length > 1)
            {
                if (urlParams[1].Equals("1"))
                    return urlParams[0];
            }
            else
            {
                // AppendString reuses the shared builder, which works here because url1 is already
                // a finished string before the second call clears the builder.
                string url1 = AppendString("file://", AssetBundlePatcher.GetSaveFilePath());
                url1 = AppendString(url1, url);
                return url1;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds one text line with build version, package, device id and model, OS, account
        /// nickname, auth sequence, db index, app hash and the most recently touched resource, then
        /// appends every loaded assembly, and sends it as a dump.
        /// </summary>
        public static void SendAsmInfos()
        {
            sharedSB.Length = 0;
            sharedSB.Append("SendAsmInfos Version:");
            sharedSB.Append(Define.Version);
            sharedSB.Append(" PackageName:");
            sharedSB.Append(Define.PackageName);
            sharedSB.Append(" SystemInfo:");
			sharedSB.Append(DeviceInfo.advertisingID);
			sharedSB.Append(" ");
			sharedSB.Append(SystemInfo.deviceModel);
            sharedSB.Append(" ");
            sharedSB.Append(SystemInfo.operatingSystem);
            sharedSB.Append(" ");

            sharedSB.Append("\nName: ");
            sharedSB.Append(Singleton<AccountInfo>.instance.account.Nickname);
            sharedSB.Append(" Auth:");
            sharedSB.Append(Singleton<NetWorkObject>.instance.m_AuthSeq);
            sharedSB.Append(" db:");
            sharedSB.Append(Singleton<NetWorkObject>.instance.m_db_index);

            sharedSB.Append(" app:");
            sharedSB.Append(Singleton<VersionChecker>.instance.appMD5);
            sharedSB.Append(" recent:");
            sharedSB.Append(ResourceManager.RecentItem);

            // Each assembly is written as " [FullName, CodeBase] ", so the dump lists every
            // assembly in the current domain along with where it was loaded from.
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < asms.Length; ++i)
            {
                sharedSB.Append(" [");
                sharedSB.Append(asms[i].FullName);

                sharedSB.Append(", ");
                sharedSB.Append(asms[i].CodeBase);
                sharedSB.Append("] ");
            }

            // sharedSB is cleared after sending so the next user starts from an empty buffer.
            NetWork.WebClient.SendDump(sharedSB.ToString());
            sharedSB.Length = 0;
        }

        /// <summary>
        /// Detaches every handler recorded in alehs from the current domain and then forgets them,
        /// so repeated registrations do not pile up.
        /// </summary>
        public static void ClearALoadEventHandler()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            for (int i = 0; i < alehs.Count; ++i)
            {
                domain.AssemblyLoad -= alehs[i];
            }

            alehs.Clear();
        }

        /// <summary>
        /// Clears first, so at most one ALoadEventHandler stays attached no matter how often this
        /// is called.
        /// </summary>
        public static void RegisterALoadEventHandler()
        {
            ClearALoadEventHandler();

            AppDomain domain = AppDomain.CurrentDomain;
            AssemblyLoadEventHandler aleh = new AssemblyLoadEventHandler(ALoadEventHandler);
            domain.AssemblyLoad += aleh;
            alehs.Add(aleh);
        }

        /// <summary>
        /// Runs on every later assembly load and logs the device id, nickname, sender and the
        /// loaded assembly's full name and code base through VersionChecker.PrintLog.
        /// </summary>
        public static void ALoadEventHandler(object sender, AssemblyLoadEventArgs args)
        {
            string sun = string.Concat(DeviceInfo.advertisingID, ", ",
                Singleton<AccountInfo>.instance.account.Nickname, ", ",
                "A LOADED: ", sender.ToString(), ", ", args.LoadedAssembly.FullName, ". ",
                args.LoadedAssembly.CodeBase);
            Singleton<VersionChecker>.instance.PrintLog(sun);
        }

        /// <summary>
        /// Returns the UTF-8 MD5 digest as lowercase hex, two characters per byte, so the result is
        /// always 32 characters; "x2" pads bytes below 16 with a leading zero.
        /// </summary>
        public static string GetMD5(string InStr)
        {
            byte[] data = md5.ComputeHash(Encoding.UTF8.GetBytes(InStr));

            stringBuilder.Length = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                stringBuilder.Append(data[i].ToString("x2"));
            }

            string result = stringBuilder.ToString();
            stringBuilder.Length = 0;
            return result;
        }

        /// <summary>
        /// Same hex encoding as GetMD5 but with SHA-1, giving 40 lowercase hex characters; a new
        /// provider is created on every call.
        /// </summary>
        public static string GetSHA1(string InStr)
        {
            SHA1CryptoServiceProvider sha1csp = new SHA1CryptoServiceProvider();
            byte[] data = sha1csp.ComputeHash(Encoding.UTF8.GetBytes(InStr));

            stringBuilder.Length = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                stringBuilder.Append(data[i].ToString("x2"));
            }

            string result = stringBuilder.ToString();
            stringBuilder.Length = 0;
            return result;
        }

        /// <summary>
        /// EffectPool is cleared only if an instance already exists; the sound manager is cleared
        /// and the selected unit is reset on every call.
        /// </summary>
        public static void CleanBattlePool()
        {
            if (EffectPool.IsInstantiate())
                Singleton<EffectPool>.instance.Clear();

            Singleton<SoundManager>.instance.Clear();

            PlayerController.SelectedUnit = null;
        }

        /// <summary>
        /// ORs one bit per layer. For UI (5) and Unit (10) the mask is 32 | 1024 = 1056; at least
        /// one layer must be passed because layers[0] is read directly.
        /// </summary>
        public static int GetCustomLayerMask(params ECustomLayer[] layers)
        {
            int cl = 1 << (int)layers[0];
            for (int i = 1; i < layers.Length; ++i)
            {
                cl |= 1 << ((int)layers[i] & 31);
            }

            return cl;
        }

        public static int GetCustomLayerMask(ECustomLayer layer)
        {
            int cl = 1 << (int)layer;
            return cl;
        }

        public static int MaxItemOptionCount
        {
            get { return 25; }
        }

        #region For Debug
        public static void RaceInfoLog(Unit Attacker, Unit Victim, eCalcType InCalcType, float calcRate)
        {
        }
        #endregion

        #region Calculate Related to Race
        public static float GetIncResistDebuffHitRatingByRace(Unit Attacker, Unit Victim)
        {
            float result = 0f;

            ResCreature.eRace racesAtt = Attacker.res_Creature.Race;
            ResCreature.eRace racesVic = Victim.res_Creature.Race;
            if (racesAtt == racesVic)
                return result;

            int grade = (int)Victim.GetGrade();
            float rating = TableByRace_IncResistDebuffHitRating[grade];
            if (racesAtt == ResCreature.eRace.Alliance)
            {
                //가우왕국은 황제국에 강하다.
                if (racesVic == ResCreature.eRace.Emperor)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Nature)
            {
                //에루샤림왕및 정령에는 강하다.
                if (racesVic == ResCreature.eRace.Alliance)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Emperor)
            {
                //제국의 황제에는 강하다.
                if (racesVic == ResCreature.eRace.Nature)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Angel)
            {
                //천사는 악마에게 강하다.
                if (racesVic == ResCreature.eRace.Devil)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Devil)
            {
                //악마는 천사에게 강하다.
                if (racesVic == ResCreature.eRace.Angel)
                    result = rating;
            }

            return result;
        }

        public static float GetIncDebuffHitRatingByRace(Unit Attacker, Unit Victim)
        {
            float result = 0f;

            ResCreature.eRace racesAtt = Attacker.res_Creature.Race;
            ResCreature.eRace racesVic = Victim.res_Creature.Race;
            if (racesAtt == racesVic)
                return result;

            int grade = (int)Attacker.GetGrade();
            float rating = TableByRace_IncDebuffHitRating[grade];
            if (racesAtt == ResCreature.eRace.Alliance)
            {
                //가우왕국은 정령에 강하다.
				if (racesVic == ResCreature.eRace.Nature)
                    result = rating;
			}
            else if (racesAtt == ResCreature.eRace.Nature)
            {
                //에루샤림왕및은 황제국에 강하다.
				if (racesVic == ResCreature.eRace.Emperor)
                    result = rating;
			}
            else if (racesAtt == ResCreature.eRace.Emperor)
            {
                //제국의 황제는 가우왕국에 강하다.
				if (racesVic == ResCreature.eRace.Alliance)
                    result = rating;
			}
            else if (racesAtt == ResCreature.eRace.Angel)
            {
                //천사는 악마에게 강하다.
                if (racesVic == ResCreature.eRace.Devil)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Devil)
            {
                //악마는 천사에게 강하다.
                if (racesVic == ResCreature.eRace.Angel)
                    result = rating;
            }

            return result;
        }

        private static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp;
            temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        public static bool isPVPMode()
        {
            return (SceneController.Mode == eBattleMode.ARENA
                || SceneController.Mode == eBattleMode.ARENA_DEFENSEPARTY
                || SceneController.Mode == eBattleMode.ARENACUP	
                || SceneController.Mode == eBattleMode.ARENACUP_DEFENSEPARTY
				|| SceneController.Mode == eBattleMode.GUILDWAR
                || SceneController.Mode == eBattleMode.GUILDWAR_DEFENSEPARTY);
        }

        public static float GetIncHitRatingByRace(Unit Attacker, Unit Victim)
        {
            float result = 0f;

            ResCreature.eRace racesAtt = Attacker.res_Creature.Race;
            ResCreature.eRace racesVic = Victim.res_Creature.Race;
            if (racesAtt == racesVic)
                return result;

            int grade = (int)Attacker.GetGrade();
            float rating = TableByRace_IncHitRating[grade];

            if (racesAtt == ResCreature.eRace.Alliance)
            {
                //가우왕국은 정령에 강하다.
                if (racesVic == ResCreature.eRace.Nature)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Nature)
            {
                //에루샤림왕및은 황제국에 강하다.
                if (racesVic == ResCreature.eRace.Emperor)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Emperor)
            {
                //제국의 황제는 가우왕국에 강하다.
                if (racesVic == ResCreature.eRace.Alliance)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Angel)
            {
                //천사는 악마에게 강하다.
                if (racesVic == ResCreature.eRace.Devil)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Devil)
            {
                //악마는 천사에게 강하다.
                if (racesVic == ResCreature.eRace.Angel)
                    result = rating;
            }

            return result;
        }

        public static float GetIncEvasionRatingByRace(Unit Attacker, Unit Victim)
        {
            float result = 0f;

            ResCreature.eRace racesAtt = Attacker.res_Creature.Race;
            ResCreature.eRace racesVic = Victim.res_Creature.Race;
            if (racesAtt == racesVic)
                return result;

            int grade = (int)Victim.GetGrade();
            float rating = TableByRace_IncEvasionRating[grade];
            if (racesAtt == ResCreature.eRace.Alliance)
            {
                //가우왕국은 황제국에 강하다.
                if (racesVic == ResCreature.eRace.Emperor)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Nature)
            {
                //에루샤림왕및 정령에는 강하다.
                if (racesVic == ResCreature.eRace.Alliance)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Emperor)
            {
                //제국의 황제에는 강하다.
                if (racesVic == ResCreature.eRace.Nature)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Angel)
            {
                //천사는 악마에게 강하다.
                if (racesVic == ResCreature.eRace.Devil)
                    result = rating;
            }
            else if (racesAtt == ResCreature.eRace.Devil)
            {
                //악마는 천사에게 강하다.
                if (racesVic == ResCreature.eRace.Angel)
                    result = rating;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Enum.Parse throws when the text matches no member name or numeric value; names are
        /// matched case-insensitively by default.
        /// </summary>
        public static T ParseToEnum<T>(string value, bool ignoreCase = true)
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }

        /// <summary>
        /// Depth-first search: checks the object itself, then each child subtree in transform
        /// order, returning the first match, or null if no object in the hierarchy has the
        /// component.
        /// </summary>
        public static T SearchForComponent<T>(GameObject go) where T : Component
        {
            T retValue = (T)go.GetComponent<T>();
            if (retValue != null)
            {
                return retValue;
            }

            foreach (Transform t in go.transform)
            {
                retValue = SearchForComponent<T>(t.gameObject);
                if (retValue != null)
                    return retValue;
            }

            return (T)null;
        }

		public static void MessageBoxCallback_Exception(bool bResult)
		{
			Application.Quit();
		}

		/// <summary>
		/// Concatenates through the shared builder; the returned string is independent of it, but
		/// the builder's previous contents are lost.
		/// </summary>
		public static string AppendString(string str1, string str2)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append(str1);
			stringBuilder.Append(str2);

			return stringBuilder.ToString();
		}

        /// <summary>
        /// str1 is the format string and str2 fills {0}; a format with any other placeholder index
        /// throws a FormatException.
        /// </summary>
        public static string AppendForamtString(string str1, object str2)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat(str1, str2);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Pads the index to ten digits, so 42 becomes the key "item_0000000042", and returns that
        /// key's localized text.
        /// </summary>
        public static string GetItemDescript(int index)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("item_{0:D10}", index);
            return Localization.Get(stringBuilder.ToString());
        }

        /// <summary>
        /// "N0" groups thousands with no decimals, e.g. 1234567 becomes "1,234,567" under a culture
        /// that uses commas.
        /// </summary>
        public static string GetMoneyFormatString(int iPrice)
        {
            return iPrice.ToString("N0");
        }

        /// <summary>
        /// Keeps at most two decimals and drops trailing zeros: 1234.5 gives "1,234.5" and 1000
        /// gives "1,000".
        /// </summary>
        public static string GetMoneyFormatString(float fPrice)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("{0:#,##0.##}", fPrice);

            return stringBuilder.ToString();
        }

		public static string GetCurStatFormatString(float fValue)
		{
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("{0}", Mathf.RoundToInt(fValue));

			return stringBuilder.ToString();
		}

		public static string GetPlusStatFormatString(float fValue)
		{
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("(+{0})", Mathf.RoundToInt(fValue));

			return stringBuilder.ToString();
		}

        /// <summary>
        /// With an enchant level above 0 the localized format receives the skill name as {0} and
        /// the level as {1}; otherwise only the plain name is used.
        /// </summary>
        public static string GetEnchantSkillNameFormatString(ResSkill rs, int InEnchantLevel)
        {
            stringBuilder.Length = 0;
            if (InEnchantLevel > 0)
                stringBuilder.AppendFormat(Localization.Get(LocKeys.DeathKnightEnchantSkillFormat), rs.Name, InEnchantLevel);
            else
                stringBuilder.Append(rs.Name);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// GetDeathKnightLevel runs before AppendFormat and clears the shared builder before
        /// returning, which is why the buffer is still empty when AppendFormat writes.
        /// </summary>
        public static string GetDeathKnightNameFormatString(ResCreature rc, int InDKLevel)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat(Localization.Get(LocKeys.DeathKnightNameFormat), rc.Name, GetDeathKnightLevel(InDKLevel));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// For level 3 this gives "+2" + space + the localized label; for level 0 or below the
        /// level part is empty, so the text starts with the space.
        /// </summary>
        public static string GetDeathKnightLevelFormatString(int InDKLevel)
        {
            stringBuilder.Length = 0;
            stringBuilder.Append(GetDeathKnightLevel(InDKLevel));
            stringBuilder.Append(stringSpace);
            stringBuilder.Append(Localization.Get(LocKeys.LocDeathKnight));
            return stringBuilder.ToString();
        }

        public static string GetTimeFormat(int Hour, int Min, int Sec)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("{0:D2}:{1:D2}:{2:D2}", Hour, Min, Sec);

            return stringBuilder.ToString();
        }

        public static string GetTimeFormat(int Min, int Sec)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("{0:D2}:{1:D2}", Min, Sec);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Picks units by size: under 60 minutes it shows minutes (and seconds if asked), under 24
        /// hours hours and minutes, otherwise days and hours. For 90 minutes: TotalMinutes 90,
        /// TotalHours 1.5, so it shows 1 hour 30 minutes.
        /// </summary>
        public static string GetTimeFormatEx(System.TimeSpan ts, bool UseSeconds = false, string AppendLast = "")
        {
            stringBuilder.Length = 0;

            // Spans over 999 days show only "-" and return early, so AppendLast is not added in
            // this case.
            if (ts.TotalDays > 999)
            {
                stringBuilder.Append(stringBar);
                return stringBuilder.ToString();
            }

            if (ts.TotalMinutes < 60)
            {
                stringBuilder.AppendFormat(Localization.Get(LocKeys.MinuteFormat), ts.Minutes);

                if (UseSeconds)
                {
                    stringBuilder.Append(stringSpace);
                    stringBuilder.AppendFormat(Localization.Get(LocKeys.SecondsFormat), ts.Seconds);
                }
            }
            else if (ts.TotalHours < 24)
            {
                stringBuilder.AppendFormat(Localization.Get(LocKeys.HourFormat), ts.Hours);
                stringBuilder.Append(stringSpace);

                stringBuilder.AppendFormat(Localization.Get(LocKeys.MinuteFormat), ts.Minutes);

                if (UseSeconds)
                {
                    stringBuilder.Append(stringSpace);
                    stringBuilder.AppendFormat(Localization.Get(LocKeys.SecondsFormat), ts.Seconds);
                }
            }
            else
            {
                stringBuilder.AppendFormat(Localization.Get(LocKeys.DayFormat), ts.Days);
                stringBuilder.Append(stringSpace);

                stringBuilder.AppendFormat(Localization.Get(LocKeys.HourFormat), ts.Hours);
            }

            // The suffix is appended directly, with no separating space.
            if (string.IsNullOrEmpty(AppendLast) == false)
            {
                stringBuilder.Append(AppendLast);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Counts down from iPassedMaxSeconds (default 300). With 75 seconds passed, 225 remain, so
        /// iMin is 3 and iSec is 45, giving "3:45".
        /// </summary>
        public static string GetRemainedTimeFormat(int iPassedSeconds, int iPassedMaxSeconds = 300)
        {
            int iSeconds = iPassedMaxSeconds - iPassedSeconds;

            int iMin = Mathf.FloorToInt(iSeconds / (float)60);
            int iSec = iSeconds % 60;

            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("{0}:{1:D2}", iMin, iSec);

            return stringBuilder.ToString();
        }
        /// <summary>
        /// LvVVV 이름 현재 lvName 뒤에 스트링을 추가할수 있으면 여기에 추가해 주면 될듯 합니다.
        /// </summary>
        /// <param name="iLevel"></param>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static string GetLvNameFormat(int iLevel, string strName)
        {
            stringBuilder.Length = 0;
            stringBuilder.Append(stringLevel);
            stringBuilder.Append(iLevel.ToString());
            stringBuilder.Append(stringSpace);
            stringBuilder.Append(strName);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The level and name fill the first localized format, then the extra name is added with
        /// the second format and shortened so the whole label fits the 15-character display limit.
        /// </summary>
        public static string GetLvNameKakaoFormat(int iLevel, string strName, string kakaoName)
        {
            NGUIText.StripSymbols(kakaoName);

            stringBuilder.Length = 0;
            stringBuilder.AppendFormat(Localization.Get(LocKeys.KakaoGameFriendName), iLevel, strName);

            int textMaxLength = 15; // 최대 16글자까지 지원. (15글자만 보여지고, 나머지 글자는 말줄임표시로 보여짐)
            int nLength = strName.Length + iLevel.ToString().Length;
            // num is how many characters are left for the extra name. For name "Hero" (4) and
            // level 12 (2), nLength is 6 and num is 15 - 6 + 1 = 10, so an extra name of 10 or
            // more characters is cut to 9 followed by the ellipsis text.
            int num = textMaxLength - nLength + 1;

            if (nLength <= textMaxLength)
            {
                int index = stringBuilder.Length + 8;   //8은 포맷 지정자 6개 + 프로필 이미지 2개 = 8
                stringBuilder.AppendFormat(Localization.Get(LocKeys.KakaoGameFriendName2), kakaoName);
                if (kakaoName.Length >= num)
                {
                    stringBuilder.Length = index + num - 1;  // ...은 한글자로 취급 해서 num-1로 해줘서 짜름
                    stringBuilder.Append(Localization.Get(LocKeys.TextTooLong));
                }                
            }
            else
            {
                // When level and name alone pass the limit, the built text is cut to a fixed
                // length of 18 and the ellipsis text is appended, and the extra name is never
                // added.
                stringBuilder.Length = 18;  // Lv xx이름xxxxxxxxxxxxxxx...
                stringBuilder.Append(Localization.Get(LocKeys.TextTooLong));                
            }
            
            return stringBuilder.ToString();
        }

        public static string GetCurSlashMaxFormat(int iCur, int iMax)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("{0:N0} / {1:N0}", iCur, iMax);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Produces "(3/5)"; when UseLowCountColor is set and the count is below the max, a color
        /// tag is placed in front.
        /// </summary>
        public static string GetCountFormat(int iCount, int iMax, bool UseLowCountColor = false)
        {
            stringBuilder.Length = 0;

            if (UseLowCountColor == true && iCount < iMax)
            {
                stringBuilder.Append("[FF0000]");
            }

            stringBuilder.AppendFormat("({0}/{1})", iCount, iMax);

            return stringBuilder.ToString();
        }

        public static string GetMultiPlyValueFormat(int iValue)
        {
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("x {0:N0}", iValue);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds "&lt;localized option name&gt; +&lt;value&gt;" with a space or a line break
        /// between them. NONE returns empty.
        /// </summary>
        public static string GetDisplayItemOptionValue(eITEMOPTION option, float fValue, bool bReturn = false)
        {
            if (option == eITEMOPTION.NONE)
                return string.Empty;

            stringBuilder.Length = 0;
			stringBuilder.Append(Localization.Get(option.ToString()));

            if (bReturn)
                stringBuilder.AppendLine();
            else
                stringBuilder.Append(stringSpace);

			stringBuilder.Append(MathEvaluator.str_plus);

            // Flat stats are rounded to one decimal and printed without a fixed format, so 12.34
            // gives "12.3" and 2.0 gives "2".
            if (option == eITEMOPTION.ATK ||
                option == eITEMOPTION.DEF ||
                option == eITEMOPTION.HP ||
				option == eITEMOPTION.FIGHTBACK ||
				option == eITEMOPTION.HP_REGEN)
            {
                int nValue = Mathf.RoundToInt(fValue * 10f);
                stringBuilder.Append((nValue * 0.1f).ToString());
            }
			else if (option == eITEMOPTION.ATK_SPEED || option == eITEMOPTION.MP_REGEN)
			{
				// Same rounding as flat stats, but "f1" always keeps one decimal: 1.26 gives "1.3"
				// and 2 gives "2.0".
				int nValue = Mathf.RoundToInt(fValue * 10f);
				stringBuilder.Append((nValue * 0.1f).ToString("f1"));
			}
            else
            {
                // Every other option is treated as a fraction shown as a percent, so 0.125 gives
                // "12.5%".
                stringBuilder.Append(fValue.ToString("0.0%"));
            }

			return stringBuilder.ToString();
		}

		public static string GetItemNameWithSpell(string ItemName, string SpellName)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append(SpellName);
			stringBuilder.Append(stringSpace);
			stringBuilder.Append(ItemName);

			return stringBuilder.ToString();
		}

		public static string GetHeroSlotOfSprite(ResCreature.eConstellation Star)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append(slot_bg_string_key);
			stringBuilder.Append(Star.ToString());

			return stringBuilder.ToString();
		}

		public static string GetHeroSlotLineOfSprite(ResCreature.eRace Race)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append(slot_line_string_key);
			stringBuilder.Append(Race.ToString());

			return stringBuilder.ToString();
		}
        
        public static string GetHeroClassSprite(ResCreature.eClass Class)
        {
            return AppendString(hero_class_string_key, Class.ToString());
        }

        public static string GetHeroClassNameKey(ResCreature.eClass HeroClass)
        {
            return AppendString(class_name_string_key, HeroClass.ToString());
        }

		/// <summary>
		/// Shows the level minus one with a plus sign, so level 1 gives "+0" and level 3 gives
		/// "+2"; 0 or below gives an empty string. The builder is cleared again before returning so
		/// callers that are in the middle of a build can call this safely.
		/// </summary>
		public static string GetDeathKnightLevel(int deathknightLevel)
		{
			if (deathknightLevel <= 0)
				return string.Empty;

			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("+{0}", deathknightLevel - 1);
			string result = stringBuilder.ToString();
			stringBuilder.Length = 0;

			return result;
		}

		/// <summary>
		/// Material-type creatures always use the Q star key regardless of awaken level. Otherwise
		/// awaken 0 to 3 picks the plain, B, V or R key, and the grade is padded to two digits, so
		/// grade 5 at awaken 2 gives "battle_star_V_05". Any other awaken value returns empty.
		/// </summary>
		public static string GetGradeStarOfSprite(int Grade, int Awake = 0, ResCreature.eType CharType = ResCreature.eType.None)
		{
			// 등급 1 ~ 6
            if (CharType == ResCreature.eType.MaterialCharacter ||
                CharType == ResCreature.eType.EvolutionCharacter ||
				CharType == ResCreature.eType.EXPCharacter ||
				CharType == ResCreature.eType.TranscendCharacter ||
				CharType ==  ResCreature.eType.Wishcharacter)
			{
				stringBuilder.Length = 0;
				stringBuilder.AppendFormat(battle_star_q_string_key, Grade);

				return stringBuilder.ToString();
			}

			switch(Awake)
			{
				case 0:
				{
					stringBuilder.Length = 0;
					stringBuilder.AppendFormat(battle_star_string_key, Grade);

					return stringBuilder.ToString();
				}

				case 1:
				{
					stringBuilder.Length = 0;
					stringBuilder.AppendFormat(battle_star_b_string_key, Grade);
					
					return stringBuilder.ToString();
				}
				
				case 2:
				{
					stringBuilder.Length = 0;
					stringBuilder.AppendFormat(battle_star_v_string_key, Grade);
					
					return stringBuilder.ToString();
				}

				case 3:
				{
					stringBuilder.Length = 0;
					stringBuilder.AppendFormat(battle_star_r_string_key, Grade);
					
					return stringBuilder.ToString();
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Wraps the name in the color tag for its awaken level and closes it with endColor; an
		/// awaken level outside 0 to 3 returns an empty string, not the bare name.
		/// </summary>
		public static string GetHeroNameColor(string name, int Awake = 0)
		{
			switch(Awake)
			{
				case 0:
				{
					stringBuilder.Length = 0;
					stringBuilder.Append(hero_awken_0);
					stringBuilder.Append(name);
					stringBuilder.Append(Game.endColor);
					
					return stringBuilder.ToString();
				}
				
				case 1:
				{
					// Blue
					stringBuilder.Length = 0;
					stringBuilder.Append(hero_awken_1);
					stringBuilder.Append(name);
					stringBuilder.Append(Game.endColor);
					
					return stringBuilder.ToString();
				}
				
				case 2:
				{
					// Purple
					stringBuilder.Length = 0;
					stringBuilder.Append(hero_awken_2);
					stringBuilder.Append(name);
					stringBuilder.Append(Game.endColor);
					
					return stringBuilder.ToString();
				}

				case 3:
				{
					// Red
					stringBuilder.Length = 0;
					stringBuilder.Append(hero_awken_3);
					stringBuilder.Append(name);
					stringBuilder.Append(Game.endColor);
					
					return stringBuilder.ToString();
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// The four arena modes use BattleStone and the star hero dungeon uses its ticket; every
		/// other mode falls through to Key, and the chosen type is then turned into a sprite name.
		/// </summary>
		public static string GetConsumeTypeSpriteOfBattleMode(eBattleMode Mode)
		{
			eConsumeType InType = eConsumeType.None;
			switch(Mode)
			{
				case eBattleMode.ARENA:
				case eBattleMode.ARENA_DEFENSEPARTY:
				case eBattleMode.ARENACUP:
				case eBattleMode.ARENACUP_DEFENSEPARTY:
				{
					InType = eConsumeType.BattleStone;
				}
				break;

				case eBattleMode.STAR_HERO_DUNGEON:
				{
					InType = eConsumeType.HeroDungeonTicket;
				}
				break;

				// 무조건 이거만 써야한다. 서버에서 일일던전에 대해 키값을 사용으로 변경을 원했기 때문에
				// 로컬모드가 NORMAL_DUNGEON이면 eConsumeType가 무조건 Key가 되어야함으로.
				default:
				{
					InType = eConsumeType.Key;
				}
				break;
			}
			
			return GetConsumeTypeOfSprite(InType);
		}

		/// <summary>
		/// Maps each currency type to its icon sprite name; HeroExpDrug and EquipmentUnseal share
		/// the same icon, and unlisted types return empty.
		/// </summary>
		public static string GetConsumeTypeOfSprite(eConsumeType type)
		{
			switch(type)
			{
				case eConsumeType.Crystal:	return "Icon_Jewel";
				case eConsumeType.Gold:		return "Icon_Money";
				case eConsumeType.Heart:	return "Icon_Heart";
				case eConsumeType.Key:		return "Icon_Key";
				case eConsumeType.Arenapoint:	return "Icon_Arenapoint";
                case eConsumeType.Raidpoint: return "Icon_Raidpoint";
                case eConsumeType.Checkpoint: return "Icon_sorrycoin";
				case eConsumeType.BattleStone:	return "Icon_Bstone";
				case eConsumeType.Clearticket:	return "immediatecommit_item";
				case eConsumeType.Cash:	return "Dollar_icon";
				case eConsumeType.HeroDungeonTicket:	return "H_dungeon_coin";
				case eConsumeType.HeroExpDrug:	return "Icon_Potion_01";
                case eConsumeType.EquipmentUnseal: return "Icon_Potion_01";
                case eConsumeType.Arcanum: return "Icon_arcanum";
                case eConsumeType.AccountScore: return "AP_coin";
            }

			return string.Empty;
		}

		/// <summary>
		/// Only these four currencies have a localized name here; every other type returns an empty
		/// string.
		/// </summary>
		public static string GetConsumeTypeOfString(eConsumeType type)
		{
			switch(type)
			{
				case eConsumeType.Crystal:		return Localization.Get("Crystal");
				case eConsumeType.Gold:			return Localization.Get("Gold");
				case eConsumeType.Heart:		return Localization.Get("Heart");
				case eConsumeType.Arcanum:		return Localization.Get("Arcanum");
			}

			return string.Empty;
		}

        /// <summary>
        /// 에러는 웬만하면 찍지 마시고 None 넘기기. 에러메시지 추가 시키는 부분을 최대한 자제바람.
        /// </summary>
        /// <param name="iRank"></param>
        /// <returns></returns>
        public static string GetRaidRankOfSprite(int iRank)
        {
			if(iRank <= 0)
				return string.Empty;

			// Groups ranks in blocks of RaidRankRangeCount (3): ranks 1 to 3 give tile 1, 4 to 6
			// give tile 2, and rank 7 gives (6 / 3) + 1 = 3, i.e. "ui_icon_gr_rank_03".
			int tileIndex = ((iRank - 1) / Game.RaidRankRangeCount) + 1;
            stringBuilder.Length = 0;
			stringBuilder.AppendFormat("ui_icon_gr_rank_{0:D2}", tileIndex);
			
			return stringBuilder.ToString();
        }

        /// <summary>
        /// 에러는 웬만하면 찍지 마시고 None 넘기기. 에러메시지 추가 시키는 부분을 최대한 자제바람.
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public static string GetRaidMedalOfSprite(int rank)
        {
			// Converts the 1-based rank to an array index, so rank 1 gives "ui_medal_06" and rank
			// 6 gives "ui_medal_01"; rank 0 or anything above 6 gives an empty string.
			--rank;

			if(rank < 0 || RaidMedals.Length <= rank)
				return string.Empty;

            return RaidMedals[rank];
        }

        /// <summary>
        /// Weighted sum of trophy counts: one platinum and two gold give 200 + 200 = 400.
        /// </summary>
        public static long GetGuildTrophyPoint(int platinum, int gold, int silver, int bronze, int copper, int iron)
        {
            return (platinum * 200) + (gold * 100) + (silver * 50) + (bronze * 30) + (copper * 20) + (iron * 10);
        }

        public static string GetDifficultyLocalization(int Difficulty)
        {
            return Localization.Get(AppendString("Difficulty_", Difficulty.ToString()));
        }

        /// <summary>
        /// Uses sharedSB. A null map gives an empty string; a map with Difficulty above 0 gets the
        /// localized "Difficulty_N" text in parentheses after its name.
        /// </summary>
        public static string GetMapName(ResMap map)
        {
            sharedSB.Length = 0;

            if (map != null)
            {
                sharedSB.Append(map.Name);

                if (map.Difficulty > 0)
                {
                    sharedSB.Append('(');
                    sharedSB.Append(GetDifficultyLocalization(map.Difficulty));
                    sharedSB.Append(')');
                }
            }

            return sharedSB.ToString();
        }

        /// <summary>
        /// Reports whether a 2D collider on the UI layer lies under the current pointer; false when
        /// no UI camera is active.
        /// </summary>
        public static bool IsHitUI()
        {
            if (UICamera.currentCamera == null)
                return false;

            int iLayerMask = Game.GetCustomLayerMask(Game.ECustomLayer.UI);

            // The pointer's screen position is converted into the UI camera's world space, because
            // 2D physics tests colliders in world coordinates.
            Vector2 postouch = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
            Ray2D ray = new Ray2D(postouch, Vector2.zero);
            // A raycast with zero direction only tests colliders overlapping the origin point, so
            // this works as a point-overlap query limited to the UI layer mask (1 << 5).
            RaycastHit2D result = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, iLayerMask);
            if (result.collider != null)
                return true;

            return false;
        }

        public static Camera FindUiCamera()
        {
            GameObject go = GameObject.FindGameObjectWithTag(Singleton_StringKeys.UICamera);
            if (go != null)
                return go.GetComponent<Camera>();
            else
                return null;
        }

        /// <summary>
        /// Prefers Camera.main and falls back to a tag lookup; returns null when neither finds a
        /// camera.
        /// </summary>
        public static Camera FindMainCamera()
        {
            if (Camera.main != null)
                return Camera.main;
            GameObject go = GameObject.FindGameObjectWithTag(Singleton_StringKeys.MainCamera);
            if (go != null)
                return go.GetComponent<Camera>();
            else
                return null;
        }

		/// <summary>
		/// Grades 1, 2 and 3 select the S, M and L stone sprite for the constellation; any other
		/// grade leaves the builder empty and returns an empty string.
		/// </summary>
		public static string GetAwakenStoneOfSprite(ResCreature.eConstellation Star, int Grade)
		{
			stringBuilder.Length = 0;

			switch(Grade)
			{
				case 1: stringBuilder.AppendFormat("Item_UpStone_{0}S", Star.ToString()); break;
				case 2: stringBuilder.AppendFormat("Item_UpStone_{0}M", Star.ToString()); break;
				case 3: stringBuilder.AppendFormat("Item_UpStone_{0}L", Star.ToString()); break;
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Steps of four enchant levels below ItemMaxEnchant (20): 20 and above gives 05, 16 gives
		/// 04, 12 gives 03, 8 gives 02, 4 gives 01 and below 4 gives 00, so enchant 13 gives
		/// "Slot_Item_03".
		/// </summary>
		public static string GetItemSlotOfSprite(int Enchant)
		{
			stringBuilder.Length = 0;

			if(Enchant >= Game.ItemMaxEnchant)		stringBuilder.Append("Slot_Item_05");
			else if(Enchant >= (Game.ItemMaxEnchant-4)) stringBuilder.Append("Slot_Item_04");
			else if(Enchant >= (Game.ItemMaxEnchant-8)) stringBuilder.Append("Slot_Item_03");
			else if(Enchant >= (Game.ItemMaxEnchant-12)) stringBuilder.Append("Slot_Item_02");
			else if(Enchant >= (Game.ItemMaxEnchant-16)) stringBuilder.Append("Slot_Item_01");
			else									stringBuilder.Append("Slot_Item_00");

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Reuses the item slot frames, from SS at the top (05) down to D (00).
		/// </summary>
		public static string GetSpellSlotOfSprite(ResSpellOption.eSpellGrade Grade)
		{
			switch(Grade)
			{
				case ResSpellOption.eSpellGrade.SS:		return "Slot_Item_05";
				case ResSpellOption.eSpellGrade.S:		return "Slot_Item_04";
				case ResSpellOption.eSpellGrade.A:  	return "Slot_Item_03";
				case ResSpellOption.eSpellGrade.B:		return "Slot_Item_02";
				case ResSpellOption.eSpellGrade.C:		return "Slot_Item_01";
				case ResSpellOption.eSpellGrade.D:		return "Slot_Item_00";
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Beginner has its own mark; each tier from Bronze to Master uses one letter, and its
		/// division 3, 2 or 1 maps to suffix 1, 2 or 3.
		/// </summary>
		public static string GetArenaLeagueMarkSprite(ResArenaLeague.eLeague League)
		{
			switch(League)
			{
				case ResArenaLeague.eLeague.Beginner:		return "arena_a";
				case ResArenaLeague.eLeague.Bronze3:		return "arena_b1";
				case ResArenaLeague.eLeague.Bronze2:		return "arena_b2";
				case ResArenaLeague.eLeague.Bronze1:		return "arena_b3";
				case ResArenaLeague.eLeague.Silver3:		return "arena_c1";
				case ResArenaLeague.eLeague.Silver2:		return "arena_c2";
				case ResArenaLeague.eLeague.Silver1:		return "arena_c3";
				case ResArenaLeague.eLeague.Gold3:			return "arena_d1";
				case ResArenaLeague.eLeague.Gold2:			return "arena_d2";
				case ResArenaLeague.eLeague.Gold1:			return "arena_d3";
				case ResArenaLeague.eLeague.Platinum3:		return "arena_e1";
				case ResArenaLeague.eLeague.Platinum2:		return "arena_e2";
				case ResArenaLeague.eLeague.Platinum1:		return "arena_e3";
				case ResArenaLeague.eLeague.Diamond3:		return "arena_f1";
				case ResArenaLeague.eLeague.Diamond2:		return "arena_f2";
				case ResArenaLeague.eLeague.Diamond1:		return "arena_f3";
				case ResArenaLeague.eLeague.Master3:		return "arena_g1";
				case ResArenaLeague.eLeague.Master2:		return "arena_g2";
				case ResArenaLeague.eLeague.Master1:		return "arena_g3";
			}

			return string.Empty;
		}

		/// <summary>
		/// Picks the division badge shared across tiers; Beginner and unlisted leagues have no
		/// badge and return empty.
		/// </summary>
		public static string GetArenaLeagueSubMarkSprite(ResArenaLeague.eLeague League)
		{
			switch(League)
			{
				case ResArenaLeague.eLeague.Bronze3:
				case ResArenaLeague.eLeague.Silver3:
				case ResArenaLeague.eLeague.Gold3:
				case ResArenaLeague.eLeague.Platinum3:
				case ResArenaLeague.eLeague.Diamond3:
				case ResArenaLeague.eLeague.Master3: return "arena_08";

				case ResArenaLeague.eLeague.Bronze2:
				case ResArenaLeague.eLeague.Silver2:
				case ResArenaLeague.eLeague.Gold2:
				case ResArenaLeague.eLeague.Platinum2:
				case ResArenaLeague.eLeague.Diamond2:
				case ResArenaLeague.eLeague.Master2: return "arena_09";

				case ResArenaLeague.eLeague.Bronze1:
				case ResArenaLeague.eLeague.Silver1:
				case ResArenaLeague.eLeague.Gold1:
				case ResArenaLeague.eLeague.Platinum1:
				case ResArenaLeague.eLeague.Diamond1:
				case ResArenaLeague.eLeague.Master1: return "arena_10";
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Appends the lowercase member name, so green gives "ui_button_03_green"; END, Blue and
		/// OptionOff return an empty string.
		/// </summary>
		public static string GetButtonColorSprite(eButtonColor buttonColor)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append("ui_button_03_");

			switch (buttonColor)
			{
				case eButtonColor.blue:
				{
					stringBuilder.Append(eButtonColor.blue.ToString());
				}
				return stringBuilder.ToString();

				case eButtonColor.brown:
				{
					stringBuilder.Append(eButtonColor.brown.ToString());
				}
				return stringBuilder.ToString();

				case eButtonColor.gray:
				{
					stringBuilder.Append(eButtonColor.gray.ToString());
				}
				return stringBuilder.ToString();

				case eButtonColor.green:
				{
					stringBuilder.Append(eButtonColor.green.ToString());
				}
				return stringBuilder.ToString();

				case eButtonColor.red:
				{
					stringBuilder.Append(eButtonColor.red.ToString());
				}
				return stringBuilder.ToString();
			}

			return string.Empty;
		}

        /// <summary>
        /// Turns a 1-based raid rank into a colored chat symbol from RaidRanks_Chat.
        /// </summary>
        public static string GetRaidMark_Chat(int raid_rank)
        {
            // Ranks above 0 become 0-based, so rank 1 uses the first symbol; rank 0 stays at index
            // 0.
            raid_rank = (raid_rank > 0) ? raid_rank - 1 : raid_rank;
            // Ranks past the table reuse the last symbol: with 30 symbols, rank 40 becomes index
            // 39, which is then clamped to 29.
            raid_rank = Game.RaidRanks_Chat.Length > raid_rank ? raid_rank : Game.RaidRanks_Chat.Length - 1;

            stringBuilder.Length = 0;
            stringBuilder.Append("[2ce8dd]");
            stringBuilder.Append(Game.RaidRanks_Chat[raid_rank]);
            stringBuilder.Append("[-]");

			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// The 0-based league value indexes ArenaGrades_Chat, whose 19 symbols match the 19 leagues
		/// in GetArenaLeagueMarkSprite; larger values are clamped to the last symbol, and the color
		/// comes from GetArenaMark_ChatColor.
		/// </summary>
		public static string GetArenaMark_Chat(int arena_rank)
		{
			arena_rank = Game.ArenaGrades_Chat.Length > arena_rank ? arena_rank : Game.ArenaGrades_Chat.Length - 1;
			
			stringBuilder.Length = 0;
			stringBuilder.Append(GetArenaMark_ChatColor(arena_rank));
			stringBuilder.Append(Game.ArenaGrades_Chat[arena_rank]);
			stringBuilder.Append(Game.endColor);
			
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Chooses a color by tier boundary, checking from the highest boundary down, so the first
		/// boundary the value passes decides the color; Beginner and anything not above it get the
		/// last color.
		/// </summary>
		private static string GetArenaMark_ChatColor(int arena_rank)
		{
			// The rank is cast through byte to the league enum, so both sides of every comparison
			// below are byte values of eLeague.
			ResArenaLeague.eLeague league = (ResArenaLeague.eLeague)((byte)arena_rank);
			
			// 마스터
			if((byte)ResArenaLeague.eLeague.Diamond1 < (byte)league)		return "[ffc926]";
			// 다이아몬드
			else if((byte)ResArenaLeague.eLeague.Platinum1 < (byte)league)	return "[ff1312]";
			// 플래티넘
			else if((byte)ResArenaLeague.eLeague.Gold1 < (byte)league)	return "[a422e2]";
			// 골드
			else if((byte)ResArenaLeague.eLeague.Silver1 < (byte)league)		return "[0087e5]";
			// 실버
			else if((byte)ResArenaLeague.eLeague.Bronze1 < (byte)league)	return "[6cd604]";
			// 브론즈
			else if((byte)ResArenaLeague.eLeague.Beginner < (byte)league)	return "[cdcdcd]";
			// 비기너
			
			return "[777777]";
		}

		public static string GetArenaLeagueName(ResArenaLeague.eLeague League)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append("ArenaLeague_");
			stringBuilder.Append(League.ToString());
			
			return Localization.Get(stringBuilder.ToString());
		}

		/// <summary>
		/// Follows three lookups: the league's record, its daily reward message, and the item that
		/// message refers to.
		/// </summary>
		public static ResItem GetArenaDayReward(ResArenaLeague.eLeague League)
		{
			ResArenaLeague rm = Singleton<ResourceManager>.instance.GetArenaLeague(League);
			ResMessage resMessage = Singleton<ResourceManager>.instance.GetResMessage(rm.iDayReward);
			return Singleton<ResourceManager>.instance.GetResItem(resMessage.iItemIndex);
		}

		public static string GetContinentName(int iContinent)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append(LocKeys.ContinentName);

			stringBuilder.Append(iContinent.ToString());

			return Localization.Get(stringBuilder.ToString());
		}
        public static string GetConstellationName(ResCreature.eConstellation eConstellation)
        {
            return Localization.Get(AppendString(LocKeys.StarName, eConstellation.ToString()));
        }
        public static string GetConstellationDescription(ResCreature.eConstellation eConstellation)
        {
            return Localization.Get(AppendString(LocKeys.StarDungeonDesc, eConstellation.ToString()));
        }
        public static string GetDayOfWeekString(System.DayOfWeek DayOfWeek)
        {
            return Localization.Get(AppendString(LocKeys.DayOfWeek, DayOfWeek.ToString()));
        }

        public static string GetSpellNameWithGrade(ResSpellOption resSpell)
        {
            stringBuilder.Length = 0;

            stringBuilder.Append(resSpell.Name);
            stringBuilder.Append('(');
            stringBuilder.Append(resSpell.Grade.ToString());
            stringBuilder.Append(')');

            return stringBuilder.ToString();
        }

        private static string[] SpellGrades = { "spell_D", "spell_C", "spell_B", "spell_A", "spell_S", "spell_SS" };
        /// <summary>
        /// SpellGrades holds six names from D up to SS; the grade's numeric value minus one is the
        /// index, so the first entry belongs to value 1.
        /// </summary>
        public static string GetSpellGradeSprite(ResSpellOption.eSpellGrade grade)
        {
            --grade;
            return SpellGrades[(int)grade];
        }

		public static readonly string QuestType = "Quest_";
        public static string GetQuestCategoryName(ResQuest.eCategory category)
        {
			stringBuilder.Length = 0;
			stringBuilder.Append(QuestType);
			stringBuilder.Append(category.ToString());

			return Localization.Get(stringBuilder.ToString());
        }

		/// <summary>
		/// Returns empty when the key is missing, so callers can treat an empty string as no page
		/// for that index.
		/// </summary>
		public static string GetPrologueText(int index)
		{
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("Title_StoryText{0}", index);

			// 스토리 생략 옵션에 따라 해당하는 텍스트가 없는경우가 있으니, 안전하게
			// 있는지 체크해서 리턴해주자
			if (Localization.Exists(stringBuilder.ToString()) == false)
				return string.Empty;

			return Localization.Get(stringBuilder.ToString());
		}

		public static string GetPrologueImage(int index)
		{
			stringBuilder.Length = 0;
			stringBuilder.AppendFormat("story_B_{0:D2}", index);
			return Localization.Get(stringBuilder.ToString());
		}

        public static string GetGuildWarRollName(eGuildWarRoll Roll)
        {
        	stringBuilder.Length = 0;
            stringBuilder.Append("GW_Roll_");
        	stringBuilder.Append(Roll.ToString());

            return Localization.Get(stringBuilder.ToString());
        }

        public static string GetArenaCup_LeagueName(ArenaCupInfo.ELeagueRank state)
        {
            stringBuilder.Length = 0;
            stringBuilder.Append("Cup_");
            stringBuilder.Append(state.ToString());

            return Localization.Get(stringBuilder.ToString());
        }
		
		public static string GetArenaCup_RoundName(ArenaCupInfo.ERoundState state)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append("Cup_");
			stringBuilder.Append(state.ToString());
			
			return Localization.Get(stringBuilder.ToString());
		}

        /// <summary>
        /// Fisher-Yates shuffle: each pass swaps a random element from the unshuffled front part
        /// into the last unshuffled slot and then shrinks that part by one. Null or single-element
        /// lists are left unchanged.
        /// </summary>
        public static void ListRandomShuffle<T>(List<T> List)
        {
            if (List == null || List.Count <= 1)
                return;

            int addCount = List.Count;
            for (int i = 0; i < List.Count - 1; ++i)
            {
                // Random.Range with ints excludes the upper bound, so ran is between 0 and
                // addCount - 1, and the element may be swapped with itself.
                int ran = UnityEngine.Random.Range(0, addCount);

                T temp = List[addCount - 1];
                List[addCount - 1] = List[ran];
                List[ran] = temp;
                --addCount;
            }
        }

        /// <summary>
        /// Fills the caller's list with the unit's main animation names. The list is always cleared
        /// first, and it stays empty when there is no mesh or Animation component.
        /// </summary>
        public static void GetUnitMainAniNameList(GameObject MeshObject, ref List<string> ListNames)
        {
            if (ListNames == null)
                return;

            ListNames.Clear();

            if (MeshObject == null)
                return;

            Animation ani = MeshObject.GetComponent<Animation>();
            if (ani == null)
                return;

			//메인 어니메이션은 직접 정의해주도록 추가.
			ActionController ac = MeshObject.GetComponent<ActionController>();
			// Names supplied by an ActionController take priority; the clip probing below runs
			// only when it supplied none.
			if (ac != null)
				ListNames.AddRange(ac.MainAniNameList);
			
			if (ListNames.Count > 0)
                return;

            // Attack clips are added if they exist; the skill, ultimate and leader clips further
            // down also need to be longer than 0.3 seconds.
            if (ani["Attack"] != null)
                ListNames.Add("Attack");

            if (ani["Attack_A"] != null)
                ListNames.Add("Attack_A");

            if (ani["Attack_B"] != null)
                ListNames.Add("Attack_B");

            if (ani["Attack_C"] != null)
                ListNames.Add("Attack_C");

		if(ani["SkillA"] != null && ani["SkillA"].length > 0.3f)
		    ListNames.Add("SkillA");

		if(ani["SkillB"] != null && ani["SkillB"].length > 0.3f)
		    ListNames.Add("SkillB");

		if(ani["SkillC"] != null && ani["SkillC"].length > 0.3f)
		    ListNames.Add("SkillC");

		if(ani["Ultimate"] != null && ani["Ultimate"].length > 0.3f)
		    ListNames.Add("Ultimate");
		
			if(ani["Leader"] != null && ani["Leader"].length > 0.3f)
			    ListNames.Add("Leader");
        }

        /// <summary>
        /// True only for guild war, arena cup and arena battles.
        /// </summary>
        public static bool IsAutoPlayMode(eBattleMode eMode)
        {
            switch (eMode)
            {
                case eBattleMode.GUILDWAR:
                case eBattleMode.ARENACUP:
                case eBattleMode.ARENA:
                    return true;
            }

            return false;
        }

        public static bool IsInstantCompleteMode(eBattleMode eMode)
        {
            switch (eMode)
            {
                case eBattleMode.STORY:
                case eBattleMode.STAR_AWAKEN_DUNGEON:
                    return true;
            }

            return false;
        }

        public static bool IsSelectFormationMode(eBattleMode eMode)
        {
            switch (eMode)
            {
                case eBattleMode.STAR_AWAKEN_DUNGEON:
                case eBattleMode.STAR_HERO_DUNGEON:
                case eBattleMode.ARENA:
                case eBattleMode.ARENA_DEFENSEPARTY:
                case eBattleMode.TREASURE:
                case eBattleMode.PERSONALRAID:
                case eBattleMode.ARENACUP:
                case eBattleMode.ARENACUP_DEFENSEPARTY:
                    return true;
            }

            return false;
        }

		/// <summary>
		/// Looks up the hero's main voice clip and does nothing when the hero or clip is missing.
		/// Outside battle, all voice sounds are cleared first so only this clip plays.
		/// </summary>
		public static void PlayHeroMainSound(int iHeroIndex)
		{
			ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);

			if (rc == null || string.IsNullOrEmpty(rc.Sound_MainVoice))
				return;

			if (SceneController.IsBattleScene == false)
			{
				// 보이스 SOUND는 전부 ClearType 시키고, 최종 코멘트만 플레이 하자.
				// 그래야 챕터 넘어가도 SOUND가 겹치지 않는다!
				Singleton<SoundManager>.instance.ClearType(eSoundType.SoundsVoice);
			}
			Singleton<SoundManager>.instance.Active(null, rc.Sound_MainVoice, eSoundType.SoundsVoice);
		}

		/// <summary>
		/// Returns true in both branches. The language enum's member name, such as "English", is
		/// what gets passed to Localization.language.
		/// </summary>
		public static bool InitLanguage()
		{
			//Caching Localization
			Localization.localizationHasBeenSet = false;

			// With no stored preference, English is written first and then read back, so
			// LanguageConfig always matches what is saved.
			if(PlayerPrefs.HasKey(PrefKeys.LanguageValue) == false)
			{
				// 초기값으로 영어 입력. 이때 초기 언어 선택 창에서도 기본값인 영어가 체크되게 표시되는지 주의해야함.
				PlayerPrefs.SetInt (PrefKeys.LanguageValue, (int)eLanguage.English);
				LanguageConfig = (eLanguage)PlayerPrefs.GetInt(PrefKeys.LanguageValue);
				Localization.language = LanguageConfig.ToString();
				return true;        //초기상태
			}
			else
			{
				LanguageConfig = (eLanguage)PlayerPrefs.GetInt(PrefKeys.LanguageValue);
				Localization.language = LanguageConfig.ToString();
				return true;
			}
		}

		/// <summary>
		/// After this, the next InitLanguage takes the first-run branch and stores English again.
		/// </summary>
		public static void ClearLanguage()
		{
			PlayerPrefs.DeleteKey(PrefKeys.LanguageValue);
		}

		/// <summary>
		/// Saves the choice and applies it right away; the value is read back from PlayerPrefs so
		/// the in-memory setting matches the stored one.
		/// </summary>
		public static void SetLanguage(Game.eLanguage lang)
		{
			PlayerPrefs.SetInt(PrefKeys.LanguageValue, (int)lang);
			LanguageConfig = (eLanguage)PlayerPrefs.GetInt(PrefKeys.LanguageValue);
			Localization.language = LanguageConfig.ToString();
		}

        #region Exception
        /// <summary>
        /// 에러로 처리하지 않고 스킵할 예외 문자열.
        /// </summary>
        private static string[] skipExceptionStrings = new string[]
        {
            "Stale touch detected",
        };

        /// <summary>
        /// Substring match against the built-in skip list first, then against the ignore list from
        /// VersionChecker; a null or empty server list only means no extra skips.
        /// </summary>
        public static bool IsSkipException(string condition)
        {
            for (int i = 0; i < skipExceptionStrings.Length; ++i)
            {
                if (condition.Contains(skipExceptionStrings[i]))
                    return true;

            }

            string[] exceptions = Singleton<VersionChecker>.instance.ignoreExceptions;
            if (exceptions == null || exceptions.Length == 0)
                return false;

            for (int i = 0; i < exceptions.Length; ++i)
            {
                if (condition.Contains(exceptions[i]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Matches the server's update list against both the message and the stack trace; a null or
        /// empty list means no update prompt.
        /// </summary>
        private static bool IsNeedUpdate(string condition, string stackTrace)
        {
            string[] exceptions = Singleton<VersionChecker>.instance.updateExceptions;
            if (exceptions == null || exceptions.Length == 0)
                return false;

            for (int i = 0; i < exceptions.Length; ++i)
            {
                if (condition.Contains(exceptions[i]) || stackTrace.Contains(exceptions[i]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Confirming the update popup opens the app URL and then quits the application.
        /// </summary>
        private static void MessageBoxCallback_BundleVersion(bool bResult)
        {
            Application.OpenURL(Singleton<VersionChecker>.instance.appURL);
            Application.Quit();
        }

        /// <summary>
        /// Latched by the first error that gets past all filters, so only one error per run is
        /// reported and shown; it is never reset in this class.
        /// </summary>
        static bool bError = false;
        /// <summary>
        /// Handles Exception and Error logs only. In order: skip filters, the update prompt on the
        /// title scene, the native-window error, the one-report latch, the disk-full popup, then a
        /// full diagnostic dump that is sent, shown, and followed by a pause and a delayed exit.
        /// </summary>
        public static void LogCallback_Exception(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                if (IsSkipException(condition))
                    return;

                if (IsSkipException(stackTrace))
                    return;

				// Build index 0 is treated as the title scene by the update and native-window
				// checks below.
				int buildIndex = 0;
				buildIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
                if (buildIndex == 0 && IsNeedUpdate(condition, stackTrace))
                {
                    Singleton_AssetUI<Prefab_PopupMessagebox.PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm,
                        MessageBoxCallback_BundleVersion,
                        Localization.Get(LocKeys.LOC_Notice),
						Localization.Get("Title_NeedUpdateApp"),
                        null,
                        null,
                        false);

                    return;
                }

                // This error returns before the latch is set, so it never uses up the single
                // report; outside the title scene it is dropped.
                if (condition.Contains("EGL_BAD_NATIVE_WINDOW"))
                {
                    // Title에서만 강제 종료 시키자. 그 외에 다른 화면에서는 강제 종료하지 말자.
                    if (buildIndex == 0)
                        Application.Quit();

                    return;
                }

                // The latch is set before the disk-full check, so a disk-full error also blocks
                // every later report.
                if (bError) return;
                bError = true;
                ScreenChanger.GetScreenChanger().ForceClose();
                sharedSB.Length = 0;

                // Disk-full errors only show a popup that exits the game when confirmed; no dump
                // is sent.
                if (condition.Contains("Disk full"))
                {
                    Singleton_AssetUI<Prefab_PopupMessagebox.PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm,
                        GameExit,
                        Localization.Get(LocKeys.Error),
                        Localization.Get(LocKeys.Title_DiskFull),
                        Localization.Get(LocKeys.LOC_Confirm),
                        null,
                        false);
                    return;
                }

                #region ErrorMessaging

                // The dump holds build and device info, account and network identifiers, the
                // packet counter, server time, the last sent packet's code and fields, the last
                // received text, then the condition and stack trace behind color tags.
                sharedSB.Append("Version:");
                sharedSB.Append(Define.Version);
                sharedSB.Append(" PackageName:");
                sharedSB.Append(Define.PackageName);
                sharedSB.Append(" SystemInfo:");
				sharedSB.Append(DeviceInfo.advertisingID);
				sharedSB.Append(" ");
				sharedSB.Append(SystemInfo.deviceModel);
				sharedSB.Append(" ");
				sharedSB.Append(SystemInfo.operatingSystem);
                sharedSB.Append(" ");

                sharedSB.Append("\nName: ");
                sharedSB.Append(Singleton<AccountInfo>.instance.account.Nickname);
                sharedSB.Append(" Auth:");
                sharedSB.Append(Singleton<NetWorkObject>.instance.m_AuthSeq);
                sharedSB.Append(" db:");
                sharedSB.Append(Singleton<NetWorkObject>.instance.m_db_index);
                sharedSB.Append(" PNum:");
                sharedSB.Append(Singleton<NetWorkObject>.instance.PacketNum);
                sharedSB.Append(" STime:");
                sharedSB.Append(AccountInfo.ServerTime);

                sharedSB.Append("\nLastSend: ");
                if (Singleton<NetWorkObject>.instance.LastSendPacket != null)
                {
                    sharedSB.Append(Singleton<NetWorkObject>.instance.LastSendTCP ? "[TCP]" : "[WEB}");
                    sharedSB.Append(Singleton<NetWorkObject>.instance.LastSendPacket.packet_code);
                    sharedSB.Append("\n");
                    foreach (KeyValuePair<string, object> pair in Singleton<NetWorkObject>.instance.LastSendPacket.packet)
                    {
                        sharedSB.Append(pair.Key.ToString());
                        sharedSB.Append(": ");
                        sharedSB.Append(pair.Value.ToString() + " ,");
                    }
                }
                else
                {
                    sharedSB.Append("null");
                }

                sharedSB.Append("\nLastRecv: ");
                if (!string.IsNullOrEmpty(Singleton<NetWorkObject>.instance.LastRecvPacket))
                {
                    sharedSB.Append(Singleton<NetWorkObject>.instance.LastRecvTCP ? "[TCP]" : "[WEB}");
                    sharedSB.Append(Singleton<NetWorkObject>.instance.LastRecvPacket);
                }
                else
                {
                    sharedSB.Append("empty");
                }

                sharedSB.Append("\n[FF0000]");
                sharedSB.Append(condition);
                sharedSB.Append("\n");

                sharedSB.Append("[A0A0A0]");
                sharedSB.Append(stackTrace);
                #endregion

                //1. 드랍 아이템 보여주는 시퀀스는 서버에서 차감먼저 되기 때문에 던전 보상 시트가 나오도록 본다.
                //2. 혹은 게임 단위로 본다면 게임 시작 시점에서 서버에서 재화 차감/수량 차감을 해버리는 시스템 이기 때문에
                //보상 받아야되는 처리가 되어 있지 않다면 재화를 회복 시키도록 구현하는 방법도 있음
                if (GameController.gc != null && GameController.gc.GetType() == typeof(GameController_Raid) && Singleton<NetWorkObject>.instance.LastSendPacket != null)
                {
                    // If the error happens in a raid controller right after a guild raid start
                    // packet, a restore request is sent so the server can handle the interrupted
                    // start.
                    if (Singleton<NetWorkObject>.instance.LastSendPacket.packet_code == PacketCode.COMM_PROTOCOL_GUILDRAID_START)
                    {
                        NetWork_GuildRaidRestore getDrop = (NetWork_GuildRaidRestore)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDRAID_RESTORE, null, -1f);
                        if (getDrop != null)
                            getDrop.Send();
                    }
                }

                // The same text is then shown either in the log window, when VersionChecker
                // enables it, or as a generic error popup that exits when confirmed.
                NetWork.WebClient.SendDump(sharedSB.ToString());

                if (Singleton<VersionChecker>.instance.isShowErrorWindow)
                {
                    Singleton_PrefabUI<Prefab_LogWindow.LogWindow>.instance.OpenUI(sharedSB.ToString());
                }
                else
                {
                    Singleton_AssetUI<Prefab_PopupMessagebox.PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm,
                    GameExit,
                    Localization.Get(LocKeys.Error),
                    Localization.Get(LocKeys.CLIENT_Error),
                    Localization.Get(LocKeys.LOC_Confirm),
                    null,
                    false);
                }
                // Gameplay is frozen by setting the time scale to zero, and a delayed exit is
                // scheduled whatever the player does with the popup.
                Time.timeScale = 0f;

                AlarmManager.instance.DelayGameExit();

                sharedSB.Length = 0;
            }
        }

        public static void GameExit(bool bResult = false)
        {
            Application.Quit();
        }

        #endregion

        public static void GoTitle()
        {
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        /// <summary>
        /// Builds the support page URL from VersionChecker.csUrl with account, device, package and
        /// version query parameters, logs it through PrintLog, and returns it.
        /// </summary>
        public static string MakeCSURL(bool bIncludeNickName = true)
        {

            stringBuilder.Length = 0;
            stringBuilder.Append(Singleton<VersionChecker>.instance.csUrl);
            // Adds "?" only when the base URL is non-empty and does not already end with one; an
            // empty base yields a bare query string starting with "app_id=".
            if (stringBuilder.Length > 0 && stringBuilder[stringBuilder.Length - 1] != '?')
                stringBuilder.Append('?');

            stringBuilder.Append("app_id=");
            stringBuilder.Append(Singleton<NetWorkObject>.instance.m_AuthSeq.ToString());

            stringBuilder.Append("&nickname=");
            stringBuilder.Append(WWW.EscapeURL(Singleton<AccountInfo>.instance.account.Nickname));

            stringBuilder.Append("&db_index=");
            stringBuilder.Append(Singleton<NetWorkObject>.instance.m_db_index.ToString());

            stringBuilder.Append("&device=");
            stringBuilder.Append(SystemInfo.deviceModel);

            stringBuilder.Append("&os=");
            stringBuilder.Append(SystemInfo.operatingSystem);

            stringBuilder.Append("&package=");
            stringBuilder.Append(Define.PackageName);

            stringBuilder.Append("&clientver=");
            stringBuilder.Append(Define.Version);

            // Removes every space in the whole URL, including those inside the device model and OS
            // values; the nickname is URL-escaped before this step.
            stringBuilder.Replace(" ", string.Empty);

            Singleton<VersionChecker>.instance.PrintLog(stringBuilder.ToString());

            return stringBuilder.ToString();
        }
    }
}
