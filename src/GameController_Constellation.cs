/// <summary>
/// Star awaken dungeon (eBattleMode.STAR_AWAKEN_DUNGEON): a five-hero party without friends
/// through the map's areas. The base flow runs it and keeps the battle gains for the dungeon's
/// result; the battle screen (split skill grids), camera and result window check the mode
/// themselves.
/// </summary>
public class GameController_Constellation : GameController
{
}
