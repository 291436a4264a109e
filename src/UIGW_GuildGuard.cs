/// <summary>
/// Shows one enemy guard's name, deck power, star count and defence count, with Block visible only
/// when has_star is 0. SetData stores the enemy and the selection callback; OnClick hands that
/// stored enemy to the callback. The click is ignored while all buttons are disabled, while the
/// waiting indicator plays, or when no callback was given.
/// </summary>
public class UIGW_GuildGuard : UnityEngine.MonoBehaviour
{
  protected UnityEngine.GameObject mGo;
  private UIGW_GuildGuard.SelectGuard SelectCallback;
  [UnityEngine.SerializeField]
  private UILabel LbName;
  [UnityEngine.SerializeField]
  private UILabel LbPower;
  [UnityEngine.SerializeField]
  private UILabel LbStarCount;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject Block;
  [UnityEngine.SerializeField]
  private UILabel LbDefenceCount;
  private GuildWarMemberInfo EnemyInfo;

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

  public void SetData(GuildWarMemberInfo InEnemyInfo, UIGW_GuildGuard.SelectGuard InCallback)
  {
    this.EnemyInfo = InEnemyInfo;
    this.SelectCallback = InCallback;
    this.LbName.text = this.EnemyInfo.name;
    Utility.Game.sharedSB.Length = 0;
    Utility.Game.sharedSB.Append(Localization.Get("DeckPower"));
    Utility.Game.sharedSB.Append(Utility.Game.stringColon);
    Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
    Utility.Game.sharedSB.Append(this.EnemyInfo.power.ToString("n0"));
    this.LbPower.text = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
    this.LbStarCount.text = this.EnemyInfo.has_star.ToString();
    this.Block.SetActive(this.EnemyInfo.has_star == 0);
    this.LbDefenceCount.text = this.EnemyInfo.defence_count.ToString();
  }

  private void OnClick()
  {
    if (UIButton.DisableAll || WaitingIndicator.PlayIndicator || this.SelectCallback == null)
      return;
    this.SelectCallback(this.EnemyInfo);
  }

  public delegate void SelectGuard(GuildWarMemberInfo Member);
}
