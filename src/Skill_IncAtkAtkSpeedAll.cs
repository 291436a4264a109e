/*
 * Applies a timed group buff. Active plays an optional cast effect at the owner's feet and adds
 * every unit in the area that passes the owner's IsCanTarget check. It then runs a coroutine that
 * shows three buff visuals on the targets, 1.5 seconds apart. The targets get attack-power and
 * attack-speed rating bonuses until Tick expires each one after fForSeconds.
 */
using UnityEngine;
using System.Collections;

public class Skill_IncAtkAtkSpeedAll : Skill {
  public float fForSeconds;
  private int iEffIndex_Skill;

  private static readonly string name_AtkSpeedRate = "Inc_AtkSpeedRate";
  private CryptoFloat encryptedAtkSpeedRate = new CryptoFloat(name_AtkSpeedRate, 0);
  private float fAtkSpeedRate {
    get {
      return encryptedAtkSpeedRate.value;
    }
    set {
      encryptedAtkSpeedRate.value = value;
    }
  }

  private static readonly string name_AtkRate = "Inc_AtkRate";
  private CryptoFloat encryptedAtkRate = new CryptoFloat(name_AtkRate, 0);
  private float fAtkRate {
    get {
      return encryptedAtkRate.value;
    }
    set {
      encryptedAtkRate.value = value;
    }
  }

  private static readonly string name_DefRate = "Inc_DefRate";
  private CryptoFloat encryptedDefkRate = new CryptoFloat(name_DefRate, 0);
  private float fDefRate {
    get {
      return encryptedDefkRate.value;
    }
    set {
      encryptedDefkRate.value = value;
    }
  }

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);

    // Param1 to Param3 are percentages scaled to rates, so 20 becomes 0.2. Param4 is the duration
    // in seconds and Param5 is the cast effect index.
    fAtkSpeedRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
    fAtkRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    fDefRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
    fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);

    int iOut;
    if (int.TryParse(Res_Skill.Param5, out iOut)) {
      iEffIndex_Skill = iOut;
    }

    PrecacheEffect(iEffIndex_Skill, 1);

    // Precaches the three buff visuals that ShowBuffEffect creates for every target.
    Singleton<EffectPool>.instance.ForcePrecache(EffectNumber.eFX.BuffAttack, 3);
    Singleton<EffectPool>.instance.ForcePrecache(EffectNumber.eFX.BuffAttackSpeed, 3);
    Singleton<EffectPool>.instance.ForcePrecache(EffectNumber.eFX.BuffDef, 3);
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

    // The cast effect plays only for a positive index.
    if (iEffIndex_Skill > 0) {
      Effect eff = Singleton<EffectPool>.instance.GetEffect(iEffIndex_Skill, Owner.thisGameObject, true);
      if (eff != null) {
        eff.PlayEffect(Owner.GetFeetPosition());
      }
    }

    for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i) {
      Unit ut = GC.GetCurrentAreaUnit(i);
      if (!Owner.IsCanTarget(ut, true, true, false, true, false)) {
        continue;
      }
      // Passing true for bReAddExistTarget lets a unit that is already listed be added again on a
      // new cast.
      AddTarget(ut, null, EPlayEffectPosition.Feet, true);
    }

    // The coroutine starts only when at least one unit was added.
    if (Targets.Count > 0) {
      StartCoroutine(ShowBuffEffect());
    }

    return true;
  }

  private IEnumerator ShowBuffEffect() {
    // Waits one frame before the first visual.
    yield return null;

    // pep is reset before each batch because CreateEffect overwrites it through out.
    EPlayEffectPosition pep = EPlayEffectPosition.AttachBone;
    // Each batch reads Targets again, so units that expired during the waits get no later visuals.
    for (int i = 0; i < Targets.Count; ++i) {
      Effect effAtkUP = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffAttack, Targets[i].Target, out pep);
      if (effAtkUP != null) {
        effAtkUP.PlayEffect(Targets[i].Target, pep);
      }
    }

    // The attack visual shows after one frame, the defense visual at about 1.5 seconds, and the
    // attack-speed visual at about 3 seconds.
    yield return new WaitForSeconds(1.5f);

    pep = EPlayEffectPosition.AttachBone;
    for (int i = 0; i < Targets.Count; ++i) {
      Effect effAtkSpdUP = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffDef, Targets[i].Target, out pep);
      if (effAtkSpdUP != null) {
        effAtkSpdUP.PlayEffect(Targets[i].Target, pep);
      }
    }

    yield return new WaitForSeconds(1.5f);

    pep = EPlayEffectPosition.AttachBone;
    for (int i = 0; i < Targets.Count; ++i) {
      Effect effAtkSpdUP = Singleton<EffectPool>.instance.CreateEffect(EffectNumber.eFX.BuffAttackSpeed, Targets[i].Target, out pep);
      if (effAtkSpdUP != null) {
        effAtkSpdUP.PlayEffect(Targets[i].Target, pep);
      }
    }
  }

  public override float GetAddAttackPower_Rating(Unit ut) {
    // ut is not checked, so the same rate is returned for any unit this is asked about.
    return fAtkRate;
  }

  public override float GetAddAttackSpeed_Rating(Unit ut) {
    return fAtkSpeedRate;
  }

  protected override void Tick() {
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
