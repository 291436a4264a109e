/// <summary>
/// Turns one guild war log entry into a line of text and ally and enemy labels. hour_ago is the
/// server time minus log_time in whole hours, truncated, so 2.9 hours reads as 2. For defence logs
/// the localized format depends only on is_win. For attack logs a collector entry takes precedence
/// over win or loss, and each format gets its own argument order. The win or lose sprite follows
/// is_win, and the ally guild name comes from the player's own guild. For collector logs the star
/// label is hidden and the method returns before the special-win label is set. Otherwise the label
/// shows "-" plus get_star for defence or "+" for attack, for example "+3".
/// </summary>
public class GuildWarLogInfo
{
    public bool is_win;
    public string user;
    public string other_guild_name;
    public string other_user;
    public int get_star;
    public int remained_star;
    public bool is_special;
    public System.DateTime log_time;
    public bool is_collector;

    public int hour_ago
    {
        get
        {
            return (int) AccountInfo.ServerTime.Subtract(this.log_time).TotalHours;
        }
    }
}

public class UIGW_LogItem : UnityEngine.MonoBehaviour
{
  protected UnityEngine.GameObject mGo;
  [UnityEngine.SerializeField]
  private UILabel LbAllyName;
  [UnityEngine.SerializeField]
  private UILabel LbAllyGuildName;
  [UnityEngine.SerializeField]
  private UILabel LbEnemyName;
  [UnityEngine.SerializeField]
  private UILabel LbEnemyGuildName;
  [UnityEngine.SerializeField]
  private UISprite SpWinAndLose;
  [UnityEngine.SerializeField]
  private UILabel LbSpecialWin;
  [UnityEngine.SerializeField]
  private UILabel LbStarCount;
  [UnityEngine.SerializeField]
  private UILabel LbLog;

  [UnityEngine.HideInInspector]
  public UnityEngine.GameObject cachedGameObject
  {
    get
    {
      if (this.mGo == null)
        this.mGo = this.gameObject;
      return this.mGo;
    }
  }

  public void SetData(GuildWarLogInfo Log, bool is_defence)
  {
    Utility.Game.sharedSB.Length = 0;
    if (is_defence)
    {
      if (Log.is_win)
        Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_DefenceLogWin"), (object) Log.user, (object) Log.remained_star, (object) Log.hour_ago);
      else
        Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_DefenceLogLose"), (object) Log.get_star, (object) Log.user, (object) Log.remained_star, (object) Log.hour_ago);
    }
    else if (Log.is_collector)
      Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_CollectorLog"), (object) Log.get_star, (object) Log.hour_ago);
    else if (Log.is_win)
      Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_AttackLogWin"), (object) Log.get_star, (object) Log.other_user, (object) Log.remained_star, (object) Log.hour_ago);
    else
      Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_AttackLogLose"), (object) Log.other_user, (object) Log.remained_star, (object) Log.hour_ago);
    this.LbLog.text = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
    this.SpWinAndLose.spriteName = Log.is_win ? "arena_15" : "arena_16";
    this.LbAllyName.text = Log.user;
    this.LbAllyGuildName.text = Singleton<AccountInfo>.instance.guild.name;
    this.LbEnemyName.text = Log.other_user;
    this.LbEnemyGuildName.text = Log.other_guild_name;
    this.LbStarCount.cachedGameObject.SetActive(!Log.is_collector);
    if (!this.LbStarCount.cachedGameObject.activeSelf)
      return;
    Utility.Game.sharedSB.Append(is_defence ? '-' : '+');
    Utility.Game.sharedSB.Append(Log.get_star);
    this.LbStarCount.text = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
    this.LbSpecialWin.cachedGameObject.SetActive(Log.is_special);
    if (!this.LbSpecialWin.cachedGameObject.activeSelf)
      return;
    this.LbSpecialWin.text = is_defence ? Localization.Get("GW_SpecialDef") : Localization.Get("GW_SpecialAtk");
  }
}
