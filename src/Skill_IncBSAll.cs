/*
 * Keeps a blood-sucking aura going for as long as the skill runs. StartSkill adds the owner, and
 * every 0.5 seconds Tick scans the area. Each unit that passes IsNoneOrSameRace with Race and the
 * owner's IsCanTarget check is added, and listed units that no longer pass are removed. Every
 * target gets fBlood from GetAddBloodSuck_Value, and when the owner dies all targets are cleared.
 */
using UnityEngine;

public class Skill_IncBSAll : Skill {
  ResCreature.eRace Race;

  private static readonly string name_Blood = "Skill_IncBSAll";
  CryptoFloat encryptedBlood = new CryptoFloat(name_Blood, 0);
  private float fBlood {
    get {
      return encryptedBlood.value;
    }
    set {
      encryptedBlood.value = value;
    }
  }

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);
    // Param1 is a percentage, so 10 becomes 0.1.
    fBlood = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;

    if (string.IsNullOrEmpty(Res_Skill.Param2)) {
      Race = ResCreature.eRace.None;
    } else {
      // An empty Param2 means no race filter. Any other text must parse as an int, because
      // int.Parse throws when it does not.
      Race = (ResCreature.eRace)int.Parse(Res_Skill.Param2);
    }
  }

  public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel) {
    base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    // The 0.5-second interval sets how quickly units that enter or leave the area gain or lose the
    // aura.
    TickTime = 0.5f;
    TickTime_AutoAI = 0f;
  }

  public override float GetAddBloodSuck_Value(Unit ut) {
    return fBlood;
  }

  protected override void StartSkill() {
    AddTarget(Owner, null);
  }

  protected override void Tick() {
    if (owner.isDied) {
      RemoveAllTargets();
      return;
    }

    for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i) {
      Unit ut = GC.GetCurrentAreaUnit(i);
      // The existing entry is looked up first so that a unit already listed is not added again.
      Skill.TargetElement te = FindTarget(ut);

      if (IsNoneOrSameRace(ut, Race) && Owner.IsCanTarget(ut, true, true, false, true, false)) {
        if (te == null) {
          // The owner is added in StartSkill and is also re-checked here. If the owner fails the
          // test, it is removed like any other unit.
          AddTarget(ut, null, EPlayEffectPosition.Feet, false);
        }
      } else {
        if (te != null) {
          RemoveTarget(ut);
        }
      }
    }
  }
}
