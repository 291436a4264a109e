/*
 * Swaps the arena's battle screen for the cup's. InitBattleUI loads the cup screen, and the three
 * hooks send opening, clearing and the result window to it, so the arena's spawning, timer and win
 * rules run unchanged.
 */
using UnityEngine;

/// <summary>
/// Arena cup (winners cup) battle: the arena's rules with the cup's battle screen.
/// </summary>
public class GameController_ArenaCup : GameController_Arena
{
	UIBattleMain_ArenaCup BattleUI_ArenaCup;

	protected override void InitBattleUI()
	{
		GameObject root = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIArenaCup, typeof(UIBattleMain_ArenaCup).Name)) as GameObject;
		BattleUI_ArenaCup = root.GetComponent<UIBattleMain_ArenaCup>();
		BattleUI_ArenaCup.Init();
	}

	protected override void OpenBattleUI() { BattleUI_ArenaCup.OpenUI(); }
	protected override void ClearBattleUI() { BattleUI_ArenaCup.ClearBattleUI(); }
	protected override void OpenResultWindow(int iMultiKill, int iTotalKill, bool bVictory, int iDiedCount, long[] heroSeqs)
	{
		BattleUI_ArenaCup.OpenResultWindow(iMultiKill, iTotalKill, bVictory, iDiedCount, heroSeqs);
	}
}
