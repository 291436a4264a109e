/// <summary>
/// Stores one guild's war summary in GuildCrestInfo and draws it as a clickable crest. SetData
/// hides the crest for null input; otherwise it shows the mark, name and deck power, then calls
/// UpdateCountWidgets. UpdateCountWidgets passes has_star through and sets the attack budget to 20
/// times UIGuildWar.Max_Atk_Count. Remaining attacks are that budget minus
/// total_guard_attacked_count: if Max_Atk_Count were 3, 45 attacks would leave 15 of 60. The label
/// is white while attacks remain and red at zero or below. A click sends OnSelectGuild up the
/// hierarchy with the stored info, needs no receiver, and is ignored while buttons are disabled or
/// the waiting indicator plays.
/// </summary>
public class GuildCrestInfo
{
    public long uid;
    public int has_star;
    public int steal_star;
    public int lose_star;
    public string name;
    public int power;
    public int mark_index;
    public int bg_index;
    public int line_index;
    public int color_index;
    public int total_guard_attacked_count;
}

public class UIGuildCrest : UnityEngine.MonoBehaviour
{
  protected UnityEngine.GameObject mGo;
  [UnityEngine.SerializeField]
  private UIGuildMark GuildMark;
  [UnityEngine.SerializeField]
  private UILabel LbName;
  [UnityEngine.SerializeField]
  private UILabel LbStarScore;
  [UnityEngine.SerializeField]
  private UILabel LbPower;
  [UnityEngine.SerializeField]
  private UILabel LbRemainAttackCount;
  private GuildCrestInfo GuildInfo;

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

  public void SetData(GuildCrestInfo Crest)
  {
    this.GuildInfo = Crest;
    if (this.GuildInfo == null)
    {
      this.gameObject.SetActive(false);
    }
    else
    {
      this.gameObject.SetActive(true);
      this.GuildMark.SetData(Crest.mark_index, Crest.bg_index, Crest.line_index, Crest.color_index);
      this.LbName.text = Crest.name;
      Utility.Game.sharedSB.Length = 0;
      Utility.Game.sharedSB.Append(Localization.Get("DeckPower"));
      Utility.Game.sharedSB.Append(Utility.Game.stringColon);
      Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
      Utility.Game.sharedSB.Append(Crest.power.ToString("n0"));
      this.LbPower.text = Utility.Game.sharedSB.ToString();
      this.UpdateCountWidgets(Crest.has_star, Crest.total_guard_attacked_count);
    }
  }

  public void UpdateCountWidgets(int starCount, int attackCount)
  {
    this.LbStarScore.text = starCount.ToString();
    Utility.Game.sharedSB.Length = 0;
    int attackBudget = 20 * UIGuildWar.Max_Atk_Count;
    int remainingAttacks = attackBudget - attackCount;
    this.LbRemainAttackCount.text = Utility.Game.GetCountFormat(remainingAttacks, attackBudget, false);
    this.LbRemainAttackCount.color = remainingAttacks > 0 ? UnityEngine.Color.white : UnityEngine.Color.red;
    Utility.Game.sharedSB.Length = 0;
  }

  private void OnClick()
  {
    if (UIButton.DisableAll || WaitingIndicator.PlayIndicator)
      return;
    this.SendMessageUpwards("OnSelectGuild", (object) this.GuildInfo, UnityEngine.SendMessageOptions.DontRequireReceiver);
  }
}
