/*
 * Shows one leader-skill button in battle, turning the team's leader-skill points into a mask over
 * the skill icon and firing the skill on a tap or drag. SetData must run first, because every
 * handler returns while Owner is null; Auto-type skills count as passive, so they get an empty
 * mask and no tap or charge effect.
 */
using UnityEngine;

public class UIBattleSkill_Leader : MonoBehaviour {

  // Reference Variables.
  private Unit Owner;
  private Skill skill;
  private bool bPassive = false;

  // Inspector Variables.
  public UISprite SpUnitIcon;
  public UISprite SpSkillIcon;
  public UISprite fillSprite;
  public GameObject FxClick;
  public GameObject FxChargeOn;
  public Transform FxChargeTouch;

  public void SetData(Unit InOwner, Skill InSkill, bool IsRightPos = false) {
    Owner = InOwner;
    skill = InSkill;

    SpUnitIcon.spriteName = Owner.res_Creature.IconName;
    SpSkillIcon.spriteName = Owner.LeaderSkill.Res_Skill.IconName;
    fillSprite.spriteName = SpSkillIcon.spriteName;

    // Passive skills are not fired from this button, and Update skips them.
    bPassive = (InSkill.Res_Skill.Type == ResSkill.eActionType.Auto);

    if (bPassive) {
      fillSprite.fillAmount = 0f;
    } else {
      ChangeLeaderPoint();
    }

    if (SceneController.Mode == eBattleMode.STORY) {
      FxChargeTouch.localRotation = Quaternion.identity;
    } else if (SceneController.Mode == eBattleMode.STAR_AWAKEN_DUNGEON) {
      FxChargeTouch.eulerAngles = IsRightPos ? new Vector3(0, 0, 90f) : new Vector3(0, 0, -90f);
    }
  }

  public void SetAutoSkill(bool bActive) {
    if (skill == null) {
      return;
    }
    skill.SetAutoAI(bActive);
  }

  public void ChangeLeaderPoint() {
    if (Owner == null) {
      return;
    }

    float points = Skill.GetLeaderSkillPoint(Owner.GetRealTeamIndex());
    points /= Utility.Game.LeaderSkillMaxPoint;
    // The mask shrinks as points grow, and Lerp clamps the ratio to 0..1: with 30 of 100 points it
    // covers 0.7, and at or past the maximum it is 0, which Update reads as fully charged.
    fillSprite.fillAmount = 1f - Mathf.Lerp(0f, 1f, points);
  }

  void OnDrag(Vector2 delta) {
    if (Owner == null) {
      return;
    }

    // A drag moving more than 7 units in one event counts as a tap; later drag events retry, but
    // UseLeaderSkill fires only while the skill is usable.
    if (delta.magnitude > 7f) {
      OnClick();
    }
  }

  void OnClick() {
    if (Owner == null) {
      return;
    }

    if (bPassive) {
      return;
    }

    Skill.Reason reason;
    if (UseLeaderSkill(out reason)) {
      // Turning the effect off first restarts it if it is still playing from an earlier tap.
      if (FxClick.activeSelf) {
        FxClick.SetActive(false);
      }
      FxClick.SetActive(true);
    }
  }

  bool UseLeaderSkill(out Skill.Reason reason) {
    reason = Skill.Reason.Normal;

    if (skill.IsUsable()) {
      fillSprite.fillAmount = 1f;
      skill.Action();
      return true;
    } else {
      reason = skill.Reason_CannotUse;
      return false;
    }
  }

  public void ClearData() {
    FxClick.SetActive(false);
    FxChargeOn.SetActive(false);
    fillSprite.fillAmount = 1f;
    Owner = null;
    gameObject.SetActive(false);
  }

  void Update() {
    if (Owner == null || bPassive) {
      return;
    }

    if (!Owner.isDied && fillSprite.fillAmount <= 0f && !FxChargeOn.activeSelf) {
      FxChargeOn.SetActive(true);
    } else if (Owner.isDied || fillSprite.fillAmount > 0f) {
      if (FxChargeOn.activeSelf) {
        FxChargeOn.SetActive(false);
      }
    }
  }
}
