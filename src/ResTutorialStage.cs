using System;

/// <summary>
/// When a tutorial step starts: on entering or ending a map (stage_index), with step_index the step's
/// number recorded on the server.
/// </summary>
[Serializable]
public class ResTutorialStage
{
    public enum eCondition
    {
        None,
        StartMap,
        EndMap,
        Contents
    }

    public TutorialManager.eTutorial step;
    public int step_index;
    public eCondition condition;
    public int stage_index;
}
