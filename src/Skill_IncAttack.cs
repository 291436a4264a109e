/*
 * Applies a timed self-buff. Active adds the owner, EnterUnit plays an optional buff effect on the
 * unit that enters, and the unit gets an attack-power rating from Param1. Tick clears every target
 * as soon as the owner dies; otherwise it removes each target once fForSeconds have passed since
 * it started.
 */
using UnityEngine;

public class Skill_IncAttack : Skill {

  private static readonly string name_IncAtkPower = "Skill_IncAttack";
  private CryptoFloat encryptedIncAtkPower = new CryptoFloat(name_IncAtkPower, 0);
  private float fIncAtkPower {
    get {
      return encryptedIncAtkPower.value;
    }
    set {
      encryptedIncAtkPower.value = value;
    }
  }
  public float fForSeconds;
  private int iEffectIndex;

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);
    // Param1 is a percentage, so 25 becomes 0.25. Param2 is the duration in seconds.
    fIncAtkPower = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
    fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel);

    int iOut;
    if (int.TryParse(Res_Skill.Param3, out iOut)) {
      iEffectIndex = iOut;
    }

    // Only a positive index is cast to eFX and precached, and EnterUnit uses the same rule.
    if (iEffectIndex > 0) {
      Singleton<EffectPool>.instance.ForcePrecache((EffectNumber.eFX)iEffectIndex, 1);
    }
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

    if (iEffectIndex > 0) {
      EPlayEffectPosition pep;
      Effect eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectIndex, ut, out pep);
      if (eff != null) {
        eff.PlayEffect(ut, pep);
      }
    }
    return true;
  }

  public override float GetAddAttackPower_Rating(Unit ut) {
    // ut is not checked, so the same rate is returned for any unit asked about.
    return fIncAtkPower;
  }

  protected override void Tick() {
    // The owner's death clears every target at once, whatever time each has left.
    if (Owner.isDied && Targets.Count > 0) {
      RemoveAllTargets();
      return;
    }

    for (int i = 0; i < Targets.Count; ) {
      if (Targets[i].StartTime + fForSeconds < Time.time) {
        if (RemoveTarget(Targets[i].Target)) {
          continue;
        }
      }

      ++i;
    }
  }
}
