/// <summary>
/// Fills one guild entry from a GuildCrestInfo, hiding the object when the crest is null. Otherwise
/// it shows the guild mark from four indices, the name, the deck power built in the shared
/// StringBuilder, and the held, stolen and lost star counts.
/// </summary>
public class UIGW_GuildItem : UnityEngine.MonoBehaviour
{
  [UnityEngine.SerializeField]
  private UIGuildMark Mark;
  [UnityEngine.SerializeField]
  private UILabel LbName;
  [UnityEngine.SerializeField]
  private UILabel LbPower;
  [UnityEngine.SerializeField]
  private UILabel LbStar;
  [UnityEngine.SerializeField]
  private UILabel LbStealStar;
  [UnityEngine.SerializeField]
  private UILabel LbLoseStar;

  public void SetData(GuildCrestInfo Crest)
  {
    if (Crest == null)
    {
      this.gameObject.SetActive(false);
    }
    else
    {
      this.gameObject.SetActive(true);
      this.Mark.SetData(Crest.mark_index, Crest.bg_index, Crest.line_index, Crest.color_index);
      this.LbName.text = Crest.name;
      Utility.Game.sharedSB.Length = 0;
      Utility.Game.sharedSB.Append(Localization.Get("DeckPower"));
      Utility.Game.sharedSB.Append(Utility.Game.stringColon);
      Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
      Utility.Game.sharedSB.Append(Crest.power.ToString("n0"));
      this.LbPower.text = Utility.Game.sharedSB.ToString();
      Utility.Game.sharedSB.Length = 0;
      this.LbStar.text = Crest.has_star.ToString();
      this.LbStealStar.text = Crest.steal_star.ToString();
      this.LbLoseStar.text = Crest.lose_star.ToString();
    }
  }
}
