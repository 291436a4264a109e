/*
 * Keeps one party unit's portrait in step with the unit each frame, showing a not-spawned or died
 * overlay, or else a mana bar that drains as mana fills. SetData binds the unit and fixes the mana
 * scale; ClearData unbinds it and hides the slot, after which Update does nothing.
 */
using UnityEngine;

public class UIBattleUnit : MonoBehaviour {

  protected GameObject mGo;
  [HideInInspector]
  public new GameObject cachedGameObject {
    get {
      if (mGo == null) mGo = gameObject;
      return mGo;
    }
  }

  // Reference Variables.
  private Unit Owner;

  // Inspector Variables.
  public UISprite SpConstellationBg;
  public UISprite SpUnitIcon;
  public UISlider SliderMana;
  public UISprite SpDied;
  public UISprite SpNotSpawn;
  public GameObject FxCharging;

  // 갱신 시작 시점의 최대 마나. 일부 Unit의 마나 구조가 점증형이므로 의미가 있다.
  private float DisplayMaxMana;

  public void SetData(Unit InOwner) {
    Owner = InOwner;
    DisplayMaxMana = InOwner.GetMaxMana();

    SliderMana.value = 1f;
    SpConstellationBg.spriteName = Utility.Game.GetHeroSlotOfSprite(Owner.res_Creature.Constellation);
    SpUnitIcon.spriteName = Owner.res_Creature.IconName;
    SpDied.cachedGameObject.SetActive(false);
    SpNotSpawn.cachedGameObject.SetActive(false);
    FxCharging.SetActive(true);

    if (!cachedGameObject.activeSelf) {
      cachedGameObject.SetActive(true);
    }
  }

  void Update() {
    if (Owner == null) {
      return;
    }

    // The not-spawned state is checked before death, so an unspawned unit shows only that overlay;
    // each overlay block runs once, when its sprite first turns on.
    if (!Owner.isSpawn) {
      if (!SpNotSpawn.cachedGameObject.activeSelf) {
        SpNotSpawn.cachedGameObject.SetActive(true);
        SliderMana.value = 1f;
        FxCharging.SetActive(false);
      }
      return;
    }

    if (Owner.isDied) {
      if (!SpDied.cachedGameObject.activeSelf) {
        SpDied.cachedGameObject.SetActive(true);
        SliderMana.value = 1f;
        FxCharging.SetActive(false);
      }
      return;
    }

    if (SpNotSpawn.cachedGameObject.activeSelf) {
      SpNotSpawn.cachedGameObject.SetActive(false);
    }

    if (SpDied.cachedGameObject.activeSelf) {
      SpDied.cachedGameObject.SetActive(false);
    }

    if (!FxCharging.activeSelf)
      FxCharging.SetActive(true);

    // A zero or negative max leaves the bar as it was instead of dividing by it.
    if (DisplayMaxMana > 0f) {
      // The bar shows the missing share: with 40 of 100 mana it reads 0.6, and at full mana it
      // reads 0 and the charging effect ends the frame switched off.
      SliderMana.value = 1f - (Owner.stat.DisplayMana / DisplayMaxMana);

      if (SliderMana.value > 0f && !FxCharging.activeSelf) {
        FxCharging.SetActive(true);
      } else if (SliderMana.value <= 0f && FxCharging.activeSelf) {
        FxCharging.SetActive(false);
      }
    }
  }

  public void ClearData() {
    Owner = null;
    cachedGameObject.SetActive(false);
  }
}
