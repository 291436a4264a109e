/*
 * Shows one hero card for manual summoning in a guild war and lets the player drag it onto the
 * field. Update checks each frame whether a summon is allowed and sets the card's collider and
 * tint to match. Dragging off the card calls StartSummon on the guild-war controller, and
 * releasing the touch calls DoSummon or CancelSummon depending on where it ends.
 */
using UnityEngine;

public class UIGuildWarSummon : MonoBehaviour {
  // ReferenceVariables.
  private GameController_GuildWar GCGuildWar;
  private Unit Owner;
  private int iNeedMana = 0;

  // Caching to unused.
  protected GameObject mGo;
  [HideInInspector]
  public new GameObject cachedGameObject {
    get {
      if (mGo == null) mGo = gameObject;
      return mGo;
    }
  }
  public UISprite SpConstellationBg;
  public UISprite SpUnitIcon;
  public UISprite SpSummoning;
  public BoxCollider2D BoxCollider;

  void Awake() {
    // The as-cast leaves GCGuildWar null when the running controller is not the guild-war one.
    GCGuildWar = GameController.gc as GameController_GuildWar;
  }

  public void SetData(Unit InOwner) {
    Owner = InOwner;

    if (Owner == null) {
      iNeedMana = 0;

      if (cachedGameObject.activeSelf) {
        cachedGameObject.SetActive(false);
      }

      return;
    }

    // The mana cost is read once here, so later checks compare against this stored value.
    iNeedMana = GCGuildWar.GetSummonManaCost(Owner);
    SpConstellationBg.spriteName = Utility.Game.GetHeroSlotOfSprite(Owner.res_Creature.Constellation);
    SpUnitIcon.spriteName = Owner.res_Creature.IconName;
    SpSummoning.cachedGameObject.SetActive(false);

    if (!cachedGameObject.activeSelf) {
      cachedGameObject.SetActive(true);
    }
  }

  void Update() {
    UpdateSummonEnable();
  }

  void UpdateSummonEnable() {
    if (GCGuildWar.battleState != GameController.BattleState.BattleBegin) {
      SetSummonEnable(false);
      return;
    }

    // No.1 : 자동 소환 중에는 직접 소환할 이유가 없다.
    if (PlayerController.pc.GuildWarAutoSummon) {
      SetSummonEnable(false);
      return;
    }

    // No.2 : 소환 숫자를 다 채운 상태면, 직접 소환 할 필요가 없다.
    if (GCGuildWar.iMySummonCount >= GCGuildWar.iMaxSummonCount) {
      SetSummonEnable(false);
      return;
    }

    // No.3 : 지금 내 마나로는 소환이 불가 상태인지.
    if (GCGuildWar.MySummonMana < iNeedMana) {
      SetSummonEnable(false);
      return;
    }

    // No.4 : 나머지 조건은 충족하지만, 직접 소환 가능한 상태인지 확인해야 한다.
    SetSummonEnable(true);
  }

  private void SetSummonEnable(bool bEnable) {
    // Returning when nothing changes keeps the per-frame call from rewriting the collider and
    // colour; a disabled collider stops touches from reaching the card.
    if (BoxCollider.enabled == bEnable) {
      return;
    }

    BoxCollider.enabled = bEnable;
    SpUnitIcon.color = bEnable ? Color.white : Color.gray;
  }

  void OnDragOut(GameObject go) {
    if (go != cachedGameObject) {
      return;
    }

    if (Owner == null) {
      return;
    }

    GCGuildWar.StartSummon(UICamera.currentTouchID, Owner);
    SpSummoning.cachedGameObject.SetActive(true);
  }

  void OnDragEnd() {
    // Releasing anywhere off the card summons, and releasing back on the card cancels.
    if (UICamera.currentTouch.current != cachedGameObject) {
      GCGuildWar.DoSummon(Owner);
    } else {
      GCGuildWar.CancelSummon(Owner);
    }

    SpSummoning.cachedGameObject.SetActive(false);
  }
}
