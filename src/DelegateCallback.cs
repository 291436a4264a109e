/*
 * Declares delegate signatures for parameterless, bool, battle-result and animation-event
 * callbacks.
 */
using UnityEngine;

public delegate void EmptyDelegate();

public delegate void BoolDelegate(bool b);

public delegate void BattleResultDelegate(Unit Attacker, Unit Victim, float InDamage, Skill sk);

public delegate void AnimationEventDelegate(AnimationEvent Event);
