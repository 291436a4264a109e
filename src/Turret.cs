/*
 * A Minion that can never be touched and that installs AIController_Turret as its AI, owned by
 * this unit.
 */
using System;
using UnityEngine;

public class Turret : Minion
{
    /// <summary>
    /// Adds the component, then runs the instance Create.
    /// </summary>
    public new static Unit Create(GameObject go, int iResIndex, GameController InGC, Unit InOwner, Skill skSummon)
    {
        Turret at = go.AddComponent<Turret>();
        at.Create(iResIndex, InGC, InOwner, skSummon);
        return at;
    }

    public override bool canTouchType { get { return false; } }

    public override void AttachAIController(Type aiType = null)
    {
        aiController = thisGameObject.AddComponent<AIController_Turret>();
        aiController.SetOwner(this);
    }
}
