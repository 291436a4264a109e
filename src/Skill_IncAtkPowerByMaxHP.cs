/*
 * Acts as a passive skill. StartSkill adds the owner as a target, and attack power rises by a flat
 * amount equal to the queried unit's maximum HP times the Param1 percentage. For example, 5000 max
 * HP with Param1 2 gives a rate of 0.02 and adds 100 attack power.
 */
using UnityEngine;

public class Skill_IncAtkPowerByMaxHP : Skill {
  private static readonly string name_IncAtkPower = "Skill_IncAtkPowerByMaxHP_IncAtkPower";
  private CryptoFloat encryptedIncAtkPower = new CryptoFloat(name_IncAtkPower, 0);
  private float fIncAtkPower {
    get {
      return encryptedIncAtkPower.value;
    }
    set {
      encryptedIncAtkPower.value = value;
    }
  }

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);
    fIncAtkPower = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
  }

  public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel) {
    base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    // Both tick intervals are zeroed after base.Init so that these values replace any the base
    // set.
    TickTime = 0;
    TickTime_AutoAI = 0;
  }

  /// <summary>
  /// Action does nothing, and IsUsable and IsUsableAI always return true, so this skill only works
  /// through StartSkill.
  /// </summary>
  public override void Action() {
  }

  public override bool IsUsable() {
    return true;
  }

  public override bool IsUsableAI() {
    return true;
  }

  protected override void StartSkill() {
    AddTarget(Owner, null);
  }

  public override float GetAddAttackPower_Value(Unit ut) {
    // The max HP is cast to float before it is scaled.
    return (float)ut.GetMaxHP() * fIncAtkPower;
  }
}
