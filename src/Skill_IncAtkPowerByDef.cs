/*
 * Acts as a passive skill. StartSkill adds the owner as its own target, and the owner gains flat
 * attack power equal to the queried unit's defense times the Param1 percentage. For example,
 * defense 200 with Param1 15 gives 0.15 and adds 30.
 */
using UnityEngine;

public class Skill_IncAtkPowerByDef : Skill {
  private static readonly string name_Rate = "Skill_IncAtkPowerByDef";
  private CryptoFloat encryptedRate = new CryptoFloat(name_Rate, 0);
  private float fRate {
    get {
      return encryptedRate.value;
    }
    set {
      encryptedRate.value = value;
    }
  }

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);
    fRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel) * 0.01f;
  }

  public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel) {
    base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);
    // Both tick intervals are set to 0 after base.Init so that the values this skill uses replace
    // any the base set.
    TickTime = 0;
    TickTime_AutoAI = 0;
  }

  /// <summary>
  /// Action is empty, so the skill has no active use, and both usable checks always return true.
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
    // The bonus follows ut's current defense at the moment of the query, so it changes as defense
    // changes.
    return ut.GetDefense() * fRate;
  }
}
