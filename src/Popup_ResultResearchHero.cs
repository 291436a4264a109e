using UnityEngine;

/// <summary>
/// Result of a hero research: the researched heroes with their new grade and what it cost.
/// </summary>
public class Popup_ResultResearchHero : Singleton_AssetUI<Popup_ResultResearchHero>
{
	public UILabel LbGrade;
	public UILabel LbCostGold;
	public UILabel LbCostExpDrug;
	public UIGrid Grid;
	public UIButton BtClose;

	public void OpenPopup(int targetGrade, ResultDelegate resultDele = null)
	{
		Lab_ResearchHeroCtrl ctrl = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance;
		// The grade the targets had and the grade the first one has now (a random research may rise more than one).
		int newGrade = ctrl.mTargetHeroList.Count > 0 && ctrl.mTargetHeroList[0].hInfo != null ? ctrl.mTargetHeroList[0].hInfo.grade : targetGrade;
		LbGrade.text = string.Format(Localization.Get(LocKeys.LabResearchHeroGrade), targetGrade, newGrade);
		LbCostGold.text = Utility.Game.GetMoneyFormatString(ctrl.iCostGold);
		LbCostExpDrug.text = Utility.Game.GetMoneyFormatString(ctrl.iCostHeroExpDrug);

		Transform parent = Grid.transform;
		while (parent.childCount > 0)
			DestroyImmediate(parent.GetChild(0).gameObject);
		GameObject prefab = UIHeroInfo.GetPrefab_UIHeroInfo() as GameObject;
		foreach (Lab_ResearchHeroCtrl.TargetHeroInfo target in ctrl.mTargetHeroList)
		{
			if (target.hInfo == null) continue;
			NGUITools.AddChild(Grid.gameObject, prefab).GetComponent<UIHeroInfo>().SetData(target.hInfo);
		}
		Grid.Reposition();
		OpenWindow(resultDele);
	}

	public void OnClickClose()
	{
		CloseWindow(true);
	}
}
