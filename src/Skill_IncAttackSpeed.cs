/*
 * Applies a timed self-buff to attack speed. Active adds the owner, EnterUnit plays the
 * attack-speed buff visual on the unit, and GetAddAttackSpeed_Rating returns the Param1 percentage
 * as a rate, so 25 becomes 0.25. Tick clears every target when the owner dies and otherwise
 * removes each one fForSeconds after its StartTime.
 */
using UnityEngine;

public class Skill_IncAttackSpeed : Skill {

  private static readonly string name_AtkSpeedRate = "Skill_IncAttackSpeed";
  private CryptoFloat encryptedAtkSpeedRate = new CryptoFloat(name_AtkSpeedRate, 0);
  private float fAtkSpeedRate {
    get {
      return encryptedAtkSpeedRate.value;
    }
    set {
      encryptedAtkSpeedRate.value = value;
    }
  }
  public float fForSeconds;

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);
    fAtkSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
    // Param2 is the buff duration in seconds. It is used as-is, with no scaling.
    fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);
  }

  public override bool IsUsableAI() {
    if (!base.IsUsableAI()) {
      return false;
    }

    return Utility.Math.IsInRandom(0.9f, 1.0f);
  }

  public override bool Active() {
    if (!base.Active()) {
      return false;
    }

    AddTarget(Owner, null);
    return true;
  }

  public override bool EnterUnit(Unit ut) {
    if (!base.EnterUnit(ut)) {
      return false;
    }

    EPlayEffectPosition pep = EPlayEffectPosition.AttachBone;
    // The visual is created through the pool every time a unit enters, with no index check, since
    // the effect is a fixed one.
    Effect eff = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffAttackSpeed, ut, out pep);
    if (eff != null) {
      eff.PlayEffect(ut, pep);
    }

    return true;
  }

  public override float GetAddAttackSpeed_Rating(Unit ut) {
    // ut is not checked, so the same rate is returned for any unit asked about.
    return fAtkSpeedRate;
  }

  protected override void Tick() {
    if (owner.isDied && Targets.Count > 0) {
      RemoveAllTargets();
      return;
    }

    for (int i = 0; i < Targets.Count; ) {
      // A target that started at 10 with fForSeconds 8 is removed on the first tick after 18. i
      // stays put after a removal because the list shifts down.
      if (Targets[i].StartTime + fForSeconds < Time.time) {
        if (RemoveTarget(Targets[i].Target)) {
          continue;
        }
      }

      ++i;
    }
  }
}
