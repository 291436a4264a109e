/*
 * Applies a timed blood-suck bonus. Param4 chooses the targets: OWNER, the default when Param4 is
 * empty, or ALL, meaning every unit in the area that passes the owner's IsCanTarget check. Active
 * adds each chosen unit with an optional buff effect, and GetAddBloodSuck_Value returns the Param2
 * percentage as a rate. Tick removes each target fForSeconds after it started.
 */
using UnityEngine;

public class Skill_IncBSAlltemp : Skill {
  enum ETargetType {
    ALL,
    OWNER,
  }
  private ETargetType TargetType = ETargetType.OWNER;

  private static readonly string name_IncRate = "Skill_IncBSAlltemp";
  private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
  private float fIncRate {
    get {
      return encryptedIncRate.value;
    }
    set {
      encryptedIncRate.value = value;
    }
  }

  private static readonly string name_ForSeconds = "Skill_IncBSAlltemp_FS";
  private CryptoFloat encryptedForSeconds = new CryptoFloat(name_ForSeconds, 0);
  private float fForSeconds {
    get {
      return encryptedForSeconds.value;
    }
    set {
      encryptedForSeconds.value = value;
    }
  }

  private int iEffectBuff;

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);
    // Param1 is the duration in seconds, and Param2 is a percentage, so 15 becomes 0.15.
    fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
    fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;

    int iOut;
    if (int.TryParse(Res_Skill.Param3, out iOut)) {
      iEffectBuff = iOut;
    }

    if (string.IsNullOrEmpty(Res_Skill.Param4)) {
      TargetType = ETargetType.OWNER;
    } else {
      // Any non-empty Param4 must be parsed by ParseToEnum into ALL or OWNER.
      TargetType = Utility.Game.ParseToEnum<ETargetType>(Res_Skill.Param4, true);
    }
    // Up to three copies are precached, which covers an ALL cast on several units at once.
    PrecacheEffect(iEffectBuff, 3);
  }

  public override bool IsUsableAI() {
    if (!base.IsUsableAI()) {
      return false;
    }

    return Utility.Math.IsInRandom(0.9f, 1.0f);
  }

  public override float GetAddBloodSuck_Value(Unit ut) {
    // ut is not checked, so the same rate is returned for any unit asked about.
    return fIncRate;
  }

  public override bool Active() {
    if (!base.Active()) {
      return false;
    }

    if (TargetType == ETargetType.ALL) {
      for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i) {
        Unit ut = GC.GetCurrentAreaUnit(i);
        if (Owner.IsCanTarget(ut, true, true, false, true, false)) {
          // pep is reset for each unit because CreateEffect overwrites it through out.
          EPlayEffectPosition pep = EPlayEffectPosition.AttachBone;
          Effect eff = null;
          if (iEffectBuff > 0) {
            eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, ut, out pep);
          }
          // eff stays null when iEffectBuff is not positive, so the target is added without a
          // visual.
          AddTarget(ut, eff, pep);
        }
      }
    } else {
      EPlayEffectPosition pep = EPlayEffectPosition.AttachBone;
      Effect eff = null;
      if (iEffectBuff > 0) {
        eff = Singleton<EffectPool>.instance.CreateEffect((EffectNumber.eFX)iEffectBuff, Owner, out pep);
      }
      AddTarget(Owner, eff, pep);
    }

    return true;
  }

  protected override void Tick() {
    for (int i = 0; i < Targets.Count; ) {
      // For example, with fForSeconds 6, a target added at 20 is removed on the first tick after
      // 26. i is advanced only when nothing was removed at it.
      if (Targets[i].StartTime + fForSeconds < Time.time) {
        if (RemoveTarget(Targets[i].Target)) {
          continue;
        }
      }

      ++i;
    }
  }
}
