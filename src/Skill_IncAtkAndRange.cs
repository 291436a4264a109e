/*
 * Gives the owner a timed attack-power rate and added attack range, cuts the damage the owner
 * takes, and turns each of the owner's landed hits into a fan-shaped sweep. Active adds the owner
 * as a target, and the Get hooks report the bonuses only for the owner. PostAttack, on a hit that
 * is not evaded, adds the victim and calls FanAttack. FanAttack attacks the other targetable units
 * inside the owner's attack range and sight cone, and bFanAttacking keeps those attacks from
 * starting sweeps of their own. Tick drops each target once fForSeconds have passed since its
 * StartTime.
 */
using UnityEngine;

public class Skill_IncAtkAndRange : Skill {

  private static readonly string name_IncRate = "IncAtkAndRange";
  private CryptoFloat encryptedIncRate = new CryptoFloat(name_IncRate, 0);
  private float fIncRate {
    get {
      return encryptedIncRate.value;
    }
    set {
      encryptedIncRate.value = value;
    }
  }

  private static readonly string name_SightAngle = "IncAtkAndRange_SightAngle";
  private CryptoFloat encryptedSightAngle = new CryptoFloat(name_SightAngle, 0);
  private float fSightAngle {
    get {
      return encryptedSightAngle.value;
    }
    set {
      encryptedSightAngle.value = value;
    }
  }

  private float fAddRange;
  private float fForSeconds;
  private float fDecDamageRate;
  private int BuffEffectIndex;
  private int DamageEffectIndex;

  private string attachBoneName = string.Empty;

  private bool bFanAttacking;

  public override void SetParameters(float fSkillLevel) {
    base.SetParameters(fSkillLevel);
    // Param1 is the duration in seconds. Param2 and Param3 are percentages scaled by 0.01, so 30
    // becomes 0.3. Param4 is a flat range and Param5 is the full cone angle in degrees.
    fForSeconds = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param1, fSkillLevel);
    fIncRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param2, fSkillLevel) * 0.01f;
    fDecDamageRate = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param3, fSkillLevel) * 0.01f;
    fAddRange = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param4, fSkillLevel);
    fSightAngle = (float)Utility.MathEvaluator.Evaluate(Res_Skill.Param5, fSkillLevel);

    int iOut;
    // If Param6 does not parse, BuffEffectIndex keeps its earlier value, which starts at 0, and
    // TurnOnEffect then does nothing.
    if (int.TryParse(Res_Skill.Param6, out iOut)) {
      BuffEffectIndex = iOut;
    }

    attachBoneName = Res_Skill.Param7;

    if (int.TryParse(Res_Skill.Param8, out iOut)) {
      DamageEffectIndex = iOut;
    }

    PrecacheEffect(BuffEffectIndex, 1);
    PrecacheEffect(DamageEffectIndex, 4);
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

    // This calls base.AddTarget directly and skips this class's override, so activation plays no
    // damage effect on the owner.
    base.AddTarget(Owner, null);
    return true;
  }

  public override float GetAddAttackPower_Rating(Unit ut) {
    // Only the owner gets the rate, so victims added as targets by PostAttack and FanAttack get no
    // bonus from it.
    if (ut == Owner) {
      return fIncRate;
    } else {
      return 0;
    }
  }

  public override float GetAddAttackRange_Value(Unit ut) {
    if (ut == Owner) {
      return fAddRange;
    } else {
      return 0;
    }
  }

  private void FanAttack(Unit utExclude) {
    bFanAttacking = true;

    Vector3 v = Vector3.zero;
    // The cone is centred on the owner's forward direction, so a fSightAngle of 90 allows 45
    // degrees to either side.
    float fHalfAngle = fSightAngle * 0.5f;
    float fRadius = Owner.GetAttackRange();
    for (int i = 0; i < GC.GetCurrentAreaUnitNum(); ++i) {
      Unit ut = GC.GetCurrentAreaUnit(i);
      if (utExclude == ut) {
        continue;
      }
      
      // Both the range test and the cone use the owner's current attack range, which already
      // includes fAddRange while the owner is a target.
      if (Owner.IsCanTarget(ut, false, true, false, false, false) && Owner.IsInRadius(ut.GetFeetPosition(), fRadius)) {
        // The direction is flattened to the horizontal plane, so a height difference does not
        // widen the angle.
        v.x = ut.GetFeetPosition().x - Owner.GetFeetPosition().x;
        v.y = 0;
        v.z = ut.GetFeetPosition().z - Owner.GetFeetPosition().z;
        v.Normalize();
        if (Mathf.Abs(Vector3.Angle(v, Owner.tr.forward)) <= fHalfAngle) {
          // A unit is added, with its damage effect, only when GC.Attack returns true for it.
          if (GC.Attack(Owner, ut)) {
            AddTarget(ut, null);
          }
        }
      }
    }
    bFanAttacking = false;
  }

  protected override bool AddTarget(Unit ut, Effect mEffect = null, EPlayEffectPosition pep = EPlayEffectPosition.Feet, bool bReAddExistTarget = true, bool bNeedRefreshTime = false) {
    // Every target added through this override plays the damage effect at its Bip001 position, on
    // top of whatever the base does.
    Effect eff = Singleton<EffectPool>.instance.GetEffect(DamageEffectIndex, ut.gameObject);
    if (eff != null) {
      eff.PlayEffect(ut.GetBip001Position());
    }
    // These two flags are overwritten whatever the caller passed, so every add in this class uses
    // the same re-add and refresh settings.
    bReAddExistTarget = false;
    bNeedRefreshTime = true;
    return base.AddTarget(ut, mEffect, pep, bReAddExistTarget, bNeedRefreshTime);
  }

  public override bool PreAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, ref bool bEvasion, ref bool bPiercing, ref Skill sk, ref float fOrigDamage, ref int iStep) {
    // Only hits that other units land on the owner are reduced.
    if (Attacker == Owner || Victim != Owner) {
      return true;
    }

    // The cut is based on the original damage. For example, 100 damage with fOrigDamage 100 and a
    // rate of 0.2 becomes 80, and the result never drops below 0.
    fDamage = Mathf.Max(0, fDamage - fOrigDamage * fDecDamageRate);

    return true;
  }

  public override bool PostAttack(Unit Attacker, Unit Victim, float fDamage, bool IsCritical, bool bEvasion, bool bPiercing, Skill sk, float fOrigDamage) {
    // While a sweep is running, the owner's attacks from it do not start another sweep if they
    // reach PostAttack.
    if (Attacker == Owner && !bFanAttacking) {
      if (!bEvasion) {
        // The victim is excluded from the sweep so it is not hit a second time by the same blow.
        AddTarget(Victim, null);
        FanAttack(Victim);
      }
    }
    return true;
  }

  public override void Init(ResSkill rs, ESkillType InType, string strAnim, Unit InOwner, GameController InGC, float fSkillLevel) {
    base.Init(rs, InType, strAnim, InOwner, InGC, fSkillLevel);

    if (InOwner.model != null && !string.IsNullOrEmpty(attachBoneName)) {
      // tr is the bone that the buff effect attaches to. It is null when there is no model or no
      // bone name, and then no buff effect is shown.
      tr = InOwner.model.transform.FindChild(attachBoneName);
    } else {
      tr = null;
    }
  }

  private Transform tr;

  private Effect effects;

  private void TurnOnEffect() {
    if (BuffEffectIndex <= 0) {
      return;
    }

    if (tr == null) {
      return;
    }

    // The effect is kept in effects so that TurnOffEffect can stop this exact instance later.
    effects = Singleton<EffectPool>.instance.GetEffect(BuffEffectIndex, Owner.thisGameObject);
    if (effects != null) {
      effects.PlayEffect(tr);
    }
  }

  private void TurnOffEffect() {
    if (BuffEffectIndex <= 0) {
      return;
    }
    if (effects != null) {
      effects.TurnOffEffect(0f);
    }
    effects = null;
  }

  public override bool EnterUnit(Unit ut) {
    if (!base.EnterUnit(ut)) {
      return false;
    }

    if (ut == Owner) {
      // Turning the effect off before turning it on means a repeated enter does not leave two buff
      // effects playing.
      TurnOffEffect();
      TurnOnEffect();
    }

    return true;
  }

  public override void LeaveUnit(Unit ut) {
    base.LeaveUnit(ut);

    if (ut == Owner) {
      TurnOffEffect();
    }
  }

  protected override void Tick() {
    for (int i = 0; i < Targets.Count; ) {
      // A target that started at 10 with fForSeconds 5 is removed on the first tick after time 15.
      // After a removal, i is not advanced, because the next element moves into slot i.
      if (Targets[i].StartTime + fForSeconds < Time.time) {
        if (RemoveTarget(Targets[i].Target)) {
          continue;
        }
      }

      ++i;
    }
  }
}
