/// <summary>
/// Draws one guild member in the guild war request list and lets the player toggle them as a guard
/// through Popup_GuildWarRequest. SetData passes 1 as the hero item's last argument when the
/// member's hero is a DeathKnight creature, and 0 otherwise. It builds the power label from the
/// shared StringBuilder as "DeckPower: 12,345", using "n0" grouping, which follows the current
/// culture. It shows InvalidDeck when the defence party is invalid and reads the starting selection
/// from the popup. Selecting reverts when AddGuardMember returns false; deselecting removes by uid.
/// The select button's text and sprite follow isSelected and are skipped if either widget is
/// unassigned.
/// </summary>
public class UIGWRequest_Member : UnityEngine.MonoBehaviour
{
  protected UnityEngine.GameObject mGo;
  private GuildWarRequestMember Member;
  private bool isSelected;
  [UnityEngine.SerializeField]
  private UIHeroInfo_Simple HeroItem;
  [UnityEngine.SerializeField]
  private UILabel LbPower;
  [UnityEngine.SerializeField]
  private UILabel LbCount;
  [UnityEngine.SerializeField]
  private UIButton BtSelect;
  [UnityEngine.SerializeField]
  private UILabel LbSelect;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject InvalidDeck;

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

  public void SetData(GuildWarRequestMember InMember)
  {
    this.Member = InMember;
    if (Singleton<ResourceManager>.instance.GetResCreature(InMember.hero_index).Type == ResCreature.eType.DeathKnight)
      this.HeroItem.SetData(InMember.uid, this.Member.hero_index, this.Member.name, this.Member.account_level, 0, 0, 1);
    else
      this.HeroItem.SetData(InMember.uid, this.Member.hero_index, this.Member.name, this.Member.account_level, 0, 0, 0);
    Utility.Game.sharedSB.Length = 0;
    Utility.Game.sharedSB.Append(Localization.Get("DeckPower"));
    Utility.Game.sharedSB.Append(Utility.Game.stringColon);
    Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
    Utility.Game.sharedSB.Append(this.Member.power.ToString("n0"));
    this.LbPower.text = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
    Utility.Game.sharedSB.Length = 0;
    Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_LastAttack"), (object) this.Member.last_atk_count, (object) UIGuildWar.Max_Atk_Count);
    this.LbCount.text = Utility.Game.sharedSB.ToString();
    Utility.Game.sharedSB.Length = 0;
    this.InvalidDeck.SetActive(InMember.is_invalide_party);
    this.isSelected = Popup_GuildWarRequest.instance.isSelected(this.Member);
    this.UpdateSelectButton();
  }

  public void OnClick_Select()
  {
    this.isSelected = !this.isSelected;
    if (this.isSelected)
    {
      if (!Popup_GuildWarRequest.instance.AddGuardMember(this.Member))
        this.isSelected = false;
    }
    else
      Popup_GuildWarRequest.instance.RemoveGuardMember(this.Member.uid);
    this.UpdateSelectButton();
  }

  private void UpdateSelectButton()
  {
    if (this.BtSelect == null || this.LbSelect == null)
      return;
    if (this.isSelected)
    {
      this.LbSelect.text = Localization.Get("DeSelect");
      this.BtSelect.normalSprite = "ui_button_03_blue";
    }
    else
    {
      this.LbSelect.text = Localization.Get("Select");
      this.BtSelect.normalSprite = "ui_button_03_red";
    }
  }

  public void OnClick_ShowDefenceParty()
  {
    Popup_DefenceParty.instance.OpenPopup(this.Member, (ResultDelegate) null);
  }
}
