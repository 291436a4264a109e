/// <summary>
/// Fills one guild ranking row from an SGW_Rank holding name, score and rank. The score goes
/// through the localized score format. Everything after that is skipped when rank is 0 or below or
/// the rank label is missing. Ranks 1, 2 and 3 each get their own bottom gradient colour, and all
/// others share a fourth. When a rank line sprite is assigned, its name is "ui_rank_" plus the rank
/// padded to two digits, so rank 7 gives "ui_rank_07" and rank 12 gives "ui_rank_12".
/// </summary>
public class UIGW_RankItem : UnityEngine.MonoBehaviour
{
  protected UnityEngine.GameObject mGo;
  [UnityEngine.SerializeField]
  private UILabel LbRank;
  [UnityEngine.SerializeField]
  private UISprite SpRankLine;
  [UnityEngine.SerializeField]
  private UILabel LbGuildName;
  [UnityEngine.SerializeField]
  private UILabel LbGuildScore;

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

  public void SetData(UIGW_RankItem.SGW_Rank RankInfo)
  {
    this.LbGuildName.text = RankInfo.name;
    Utility.Game.sharedSB.Length = 0;
    Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.ScoreFormat), (object) RankInfo.score);
    this.LbGuildScore.text = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
    if (RankInfo.rank <= 0 || !(this.LbRank != null))
      return;
    this.LbRank.text = RankInfo.rank.ToString();
    switch (RankInfo.rank)
    {
      case 1:
        this.LbRank.gradientBottom = (UnityEngine.Color) new UnityEngine.Color32((byte) 255, (byte) 216, (byte) 0, (byte) 255);
        break;
      case 2:
        this.LbRank.gradientBottom = (UnityEngine.Color) new UnityEngine.Color32((byte) 83, (byte) 205, byte.MaxValue, byte.MaxValue);
        break;
      case 3:
        this.LbRank.gradientBottom = (UnityEngine.Color) new UnityEngine.Color32((byte) 255, (byte) 28, (byte) 0, (byte) 255);
        break;
      default:
        this.LbRank.gradientBottom = (UnityEngine.Color) new UnityEngine.Color32((byte) 94, (byte) 64, (byte) 0, byte.MaxValue);
        break;
    }
    if (!(this.SpRankLine != null))
      return;
    Utility.Game.sharedSB.AppendFormat("ui_rank_{0:D2}", (object) RankInfo.rank);
    this.SpRankLine.spriteName = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
  }

  public struct SGW_Rank
  {
    public string name;
    public int score;
    public int rank;
  }
}
