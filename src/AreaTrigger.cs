/*
 * Reacts to colliders tagged "Creatures" that enter this trigger volume. While bCheckStart is set
 * it only counts entering team-0 units in UnitCount. Otherwise, once the battle has begun, it
 * hands each spawned unit to the GameController found in Start and, if accepted, sets that unit's
 * AI state to FindTarget.
 */
using UnityEngine;

public class AreaTrigger : MonoBehaviour
{
    #region Constant (Inspector minimize)
    public static readonly string tagName = "AreaTrigger";
    private const string tagName_Enter = "Creatures";
    #endregion
    #region Internal variables (Inspector hide)
    public int AreaIndex;
    public GameController GC;
    public bool bCheckStart = false;
    public int UnitCount = 0;
    #endregion
    #region Member functions
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(tagName_Enter))
        {
            Unit tempUnit = other.gameObject.GetComponent<Unit>();

            if (bCheckStart)
            {
                if (tempUnit.GetTeamIndex() == 0)
                    UnitCount++;
            }
            else
            {
                if (GC.battleState == GameController.BattleState.BattleBegin && tempUnit != null && tempUnit.isSpawn)
                {
                    // The AI switch happens only when AddCurrentAreaUnit returns true for this
                    // unit.
                    if (GC.AddCurrentAreaUnit(tempUnit))
                    {
                        tempUnit.ChangeAIState(AIController.State.FindTarget, false);
                    }

                }
            }
            
        }
    }
    void Start()
    {
        GameObject gameController;
        eBattleMode battleMode = SceneController.Mode;
        gameController = GameObject.FindGameObjectWithTag(GameController.tagName);
        if (gameController != null)
        {
            GC = gameController.GetComponent<GameController>();
        }
    }

    #endregion

}
