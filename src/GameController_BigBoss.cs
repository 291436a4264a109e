/// <summary>
/// Guild big boss (eBattleMode.BIGBOSS): a story-type map (ResMap.isInStoryUIMap) fought with the
/// party and a guild member's hero as helper. The base flow runs it; the battle screen, party and
/// result window check the mode themselves (remaining time, helper cost, end packet).
/// </summary>
public class GameController_BigBoss : GameController
{
}
