/// <summary>
/// Shows one guild war member's hero icon, name, power, role and stars from a GuildWarMemberInfo.
/// The hero's ResCreature supplies the icon, a grade slot sprite from its constellation and a slot
/// line sprite from its race. The role label is the role name, a space, a hex colour tag (FF0000
/// when remain_atk_count is 0, otherwise 00FF00) and "(remain/max)", so 0 remaining out of 3 ends
/// in "[FF0000](0/3)". Collectors show only get_star in the guild point label. Every other role
/// shows has_star and get_star in the star labels, with the guild point label hidden.
/// </summary>
public class GuildWarMemberInfo
{
    public long uid;
    public string name;
    public int hero_index;
    public eGuildWarRoll roll;
    public int last_atk_count;
    public int remain_atk_count;
    public int power;
    public int has_star;
    public int get_star;
    public int lose_starByMe;
    public int defence_count;
}

public class UIGW_MemberItem : UnityEngine.MonoBehaviour
{
  protected UnityEngine.GameObject mGo;
  [UnityEngine.SerializeField]
  private UISprite SpUnitIcon;
  [UnityEngine.SerializeField]
  private UISprite SpGradeSlot;
  [UnityEngine.SerializeField]
  private UISprite SpSlotLine;
  [UnityEngine.SerializeField]
  private UILabel LbName;
  [UnityEngine.SerializeField]
  private UILabel LbPower;
  [UnityEngine.SerializeField]
  private UILabel LbRoll;
  [UnityEngine.SerializeField]
  private UILabel LbHasStar;
  [UnityEngine.SerializeField]
  private UILabel LbStealStar;
  [UnityEngine.SerializeField]
  private UILabel LbStealGuildPoint;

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

  public void SetData(GuildWarMemberInfo Member)
  {
    this.LbName.text = Member.name;
    Utility.Game.sharedSB.Length = 0;
    Utility.Game.sharedSB.Append(Localization.Get("DeckPower"));
    Utility.Game.sharedSB.Append(Utility.Game.stringColon);
    Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
    Utility.Game.sharedSB.Append(Member.power.ToString("n0"));
    this.LbPower.text = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
    ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(Member.hero_index);
    this.SpUnitIcon.spriteName = resCreature.IconName;
    this.SpGradeSlot.spriteName = Utility.Game.GetHeroSlotOfSprite(resCreature.Constellation);
    this.SpSlotLine.spriteName = Utility.Game.GetHeroSlotLineOfSprite(resCreature.Race);
    Utility.Game.sharedSB.Length = 0;
    Utility.Game.sharedSB.Append(Utility.Game.GetGuildWarRollName(Member.roll));
    Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
    if (Member.remain_atk_count == 0)
      Utility.Game.sharedSB.Append("[FF0000]");
    else
      Utility.Game.sharedSB.Append("[00FF00]");
    Utility.Game.sharedSB.AppendFormat("({0}/{1})", (object) Member.remain_atk_count, (object) UIGuildWar.Max_Atk_Count);
    this.LbRoll.text = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
    if (Member.roll == eGuildWarRoll.Collector)
    {
      this.LbHasStar.cachedGameObject.SetActive(false);
      this.LbStealStar.cachedGameObject.SetActive(false);
      this.LbStealGuildPoint.cachedGameObject.SetActive(true);
      this.LbStealGuildPoint.text = Member.get_star.ToString();
    }
    else
    {
      this.LbHasStar.cachedGameObject.SetActive(true);
      this.LbStealStar.cachedGameObject.SetActive(true);
      this.LbStealGuildPoint.cachedGameObject.SetActive(false);
      this.LbHasStar.text = Member.has_star.ToString();
      this.LbStealStar.text = Member.get_star.ToString();
    }
  }
}
