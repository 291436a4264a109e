/*
 * Fills one arena cup battle result row from an ArenaCupBattleItem: both player names, the elapsed
 * time since the battle, the winner and point text, the win and lose icons, kill/death records,
 * the round title and both hero lineups. SetData and its two private helpers all build strings in
 * the one shared Utility.Game.sharedSB, and each helper clears it first. So any text already in
 * the builder must be read out with ToString before the next helper is called. The static prefab
 * name and loader let a caller create the row from the UIArenaCup bundle.
 */
using UnityEngine;

public class UIArenaCupBattleResultItem : MonoBehaviour
{
    public UIArenaCupBattleResultItem() { }
    protected GameObject mGo;

    public UILabel LbAttackUserName;
    public UILabel LbDefenseUserName;
    public UILabel LbRaceTtile;
    public UILabel LbAttackRecord;
    public UILabel LbDefenseRecord;
    public UILabel LbFinalRecord;
    public UILabel LbTimeRecord;
    public UISprite SpLeftResultIcon;
    public UISprite SpRightResultIcon;
    public UIHeroInfo_Simple[] uiAttackHeroIcones;
    public UIHeroInfo_Simple[] uiDefenseHeroIcones;

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    private static readonly string ui_icon_Mark = "arena_{0}";
    public static readonly string prefab_UIArenaCupBattleResultItem = "UIArenaCupBattleResultItem";

    /// <summary>
    /// InRound and InGroupNum are used only to name the round in the title label; every other field
    /// comes from InInfo.
    /// </summary>
    public void SetData(ArenaCupInfo.ERoundState InRound, int InGroupNum, ArenaCupBattleItem InInfo)
    {
        LbAttackUserName.text = InInfo.atkUserName;
        LbDefenseUserName.text = InInfo.defUserName;

        // The time label is filled only when the server clock is past the battle time. A battle
        // time equal to or later than ServerTime leaves the label empty.
        System.TimeSpan PassTime = AccountInfo.ServerTime.Subtract(InInfo.dtBattleTime);
        if (PassTime > System.TimeSpan.Zero)
            LbTimeRecord.text = Utility.Game.GetTimeFormatEx(PassTime, true, Localization.Get(LocKeys.Previous));
        else
            LbTimeRecord.text = string.Empty;

        // Builds the final record, for example the attacker-win text, then a space, then the
        // best-point or normal point format filled with InInfo.point; the point part is skipped
        // when point is zero or negative.
        Utility.Game.sharedSB.Length = 0;
        if (InInfo.isAtkWin)
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaBattleAtkWin));
        else
            Utility.Game.sharedSB.Append(Localization.Get(LocKeys.LocArenaBattleDefWin));

        if (InInfo.point > 0)
        {
            Utility.Game.sharedSB.Append(" ");
            if (InInfo.isBestPoint)
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaBestBattlePoint), InInfo.point);
            else
                Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LocArenaBattlePoint), InInfo.point);
        }

        // This must run before GetSpIconMark and GetStringKDRecord, because both clear the shared
        // builder and would discard the record text.
        LbFinalRecord.text = Utility.Game.sharedSB.ToString();
        // The two icons always get opposite results. An attacker win gives "arena_15" on the left
        // and "arena_16" on the right, and a defender win swaps them.
        SpLeftResultIcon.spriteName = GetSpIconMark(InInfo.isAtkWin);
        SpRightResultIcon.spriteName = GetSpIconMark(!InInfo.isAtkWin);
        LbAttackRecord.text = GetStringKDRecord(InInfo.atkKillCount, InInfo.atkDeathCount);
        LbDefenseRecord.text = GetStringKDRecord(InInfo.defKillCount, InInfo.defDeathCount);


        string RoundName = Singleton<ArenaCupDatas>.instance.GetLocRoundName(InRound, InGroupNum);
        Utility.Game.sharedSB.Length = 0;
        // The title is the localized round name, a space, then the localized Match word.
        Utility.Game.sharedSB.AppendFormat("{0} {1}", RoundName, Localization.Get(LocKeys.Match));
        LbRaceTtile.text = Utility.Game.sharedSB.ToString();

        Utility.Game.sharedSB.Length = 0;
        // The loop count comes from uiAttackHeroIcones only. atkHeroes, defHeroes and
        // uiDefenseHeroIcones must each have at least that many entries.
        for (int i = 0; i < uiAttackHeroIcones.Length; ++i)
        {
            uiAttackHeroIcones[i].SetData(1, InInfo.atkHeroes[i].iHeroIndex, null,
                                        0, InInfo.atkHeroes[i].iLevel, InInfo.atkHeroes[i].iGrade,
                                        InInfo.atkHeroes[i].iDeathKnightLevel);
            uiDefenseHeroIcones[i].SetData(1, InInfo.defHeroes[i].iHeroIndex, null,
                                            0, InInfo.defHeroes[i].iLevel, InInfo.defHeroes[i].iGrade,
                                            InInfo.defHeroes[i].iDeathKnightLevel);
        }
    }

    /// <summary>
    /// Formats kills and deaths through the localized KD record pattern, as arguments 0 and 1, and
    /// returns a new string.
    /// </summary>
    private string GetStringKDRecord(byte InKillCount, byte InDeathCount)
    {
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LOC_KDRecord), InKillCount, InDeathCount);
        return Utility.Game.sharedSB.ToString();
    }

    /// <summary>
    /// Returns the sprite name for a win or a loss by filling ui_icon_Mark with 15 or 16.
    /// </summary>
    private string GetSpIconMark(bool isWin)
    {
        Utility.Game.sharedSB.Length = 0;
        if (isWin)
            Utility.Game.sharedSB.AppendFormat(ui_icon_Mark, 15);
        else
            Utility.Game.sharedSB.AppendFormat(ui_icon_Mark, 16);
        return Utility.Game.sharedSB.ToString();
    }

    /// <summary>
    /// Loads the row prefab by name from the UIArenaCup asset bundle through ResourceManager.
    /// </summary>
    public static Object GetPrefab_UIArenaCupBattleResultItem()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIArenaCup,
                                                prefab_UIArenaCupBattleResultItem, ResourceManager.StringKeys.ext, false);
    }
}
