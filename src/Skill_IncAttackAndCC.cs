/*
 * Applies a timed self-buff with an attack-power rating. It has the same shape as the plain attack
 * buff, but Param1 is the duration and Param2 is the rate. EnterUnit plays an optional cast effect
 * and, when the rate is positive, an attack-buff visual. PreAttack tags the owner's unclaimed
 * attacks with this skill, while IsSkillAttack reports false. Tick clears all targets when the
 * owner dies and otherwise expires them after fForSeconds.
 */
using UnityEngine;

public class Skill_IncAttackAndCC : Skill {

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
  private float fCCRate;
  public float fForSeconds;
  private int iEffectIndex;

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);
    fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
    // Param2 is a percentage, so 30 becomes 0.3.
    fIncAtkPower = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

    int iOut;
    if (int.TryParse(Res_Skill.Param3, out iOut)) {
      iEffectIndex = iOut;
    }

    // The Param3 effect and the attack-buff visual are each precached once, here without the index
    // check that EnterUnit uses.
    Singleton<EffectPool>.instance.ForcePrecache((EffectNumber.eFX)iEffectIndex, 1);
    Singleton<EffectPool>.instance.ForcePrecache(EffectNumber.eFX.BuffAttack, 1);
  }

  public override bool IsUsableAI() {
    if (!base.IsUsableAI()) {
      return false;
    }

    return Utility.Math.IsInRandom(0.9f, 1.0f);
  }

  public override bool IsSkillAttack() {
    return false;
  }

  public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep) {
    if (Attacker != Owner) {
      return true;
    }

    // sk is filled only when no other skill has already claimed the attack, and an existing value
    // is left as it is.
    if (sk == null) {
      sk = this;
    }

    return true;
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

    // pep is set here so that it has a value even when no cast effect is created. The attack-buff
    // CreateEffect below overwrites it.
    EPlayEffectPosition pep = EPlayEffectPosition.AttachBone;
    if (iEffectIndex > 0) {
      Effect eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectIndex, ut, out pep);
      if (eff != null) {
        eff.PlayEffect(ut, pep);
      }
    }

    // The attack-buff visual appears only when the configured rate is positive.
    if (fIncAtkPower > 0) {
      Effect effAttk = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffAttack, ut, out pep);
      if (effAttk != null) {
        effAttk.PlayEffect(ut, pep);
      }
    }

    return true;
  }

  public override float GetAddAttackPower_Rating(Unit ut) {
    return fIncAtkPower;
  }

  protected override void Tick() {
    // The owner's death removes all targets at once, before any expiry check.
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
