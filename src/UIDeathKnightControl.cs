/*
 * Coordinates a death knight detail panel made of an evolution section, an enchant section and a
 * hero section inside a scrolled table. OpenUI stores the control object, the hero and the group
 * index, hands itself to the two sections, refreshes all three and then shows the panel, so the
 * sections can read the stored properties back. CloseUI and InitUI clear the two sections and hide
 * the panel.
 */
using UnityEngine;

public class UIDeathKnightControl : MonoBehaviour {

	
	protected GameObject mGo;					
	[HideInInspector]public new GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) { mGo = gameObject; }
			return mGo;
		}
	}
	
	#region UI SerializeField
	[SerializeField] private UIDeathKnight_Evolution uiEvolution;
	[SerializeField] private UIDeathKnight_Enchant uiEnchant;
	[SerializeField] private UIDeathKnight_Hero uiHero;
	[SerializeField] private UITable ControlTable;
	[SerializeField] private UIScrollView ControlScroll;
	#endregion
	
	#region Non-SerializeField Variables
	
	/// <summary>
	/// Set only by OpenUI and passed unchanged to the hero section on every refresh.
	/// </summary>
	public DeathKnightCtrl mRefDeathKnightCtrl{get; private set;}
	public HeroInfo mRefHeroInfo{get; private set;}
	public int iGroupIndex{get; private set;}

	#endregion
	
		
	public void InitUI()
	{
		uiEvolution.ClearData();
		uiEnchant.ClearData();
		
		if(cachedGameObject.activeSelf)
			cachedGameObject.SetActive(false);
	}
	
	
	public void OpenUI(DeathKnightCtrl InDeathKnightCtrl, HeroInfo InInfo, int InGroupIndex)
	{	
		mRefDeathKnightCtrl = InDeathKnightCtrl;
		mRefHeroInfo = InInfo;
		// Section data is cleared only when the group changes, so reopening the same group keeps
		// it; iGroupIndex starts at 0, so a first open of group 0 also keeps it.
		int iLastGroupIndex = iGroupIndex;
		iGroupIndex = InGroupIndex;
		if(iGroupIndex != iLastGroupIndex)
		{
			uiEnchant.ClearData();
			uiEvolution.ClearData();
		}
		
		// Each section gets this panel before refreshing, since the refresh can read the stored
		// properties through it.
		uiEvolution.SetData(this);
		uiEnchant.SetData(this);
		
		uiEnchant.Refresh();
		uiEvolution.Refresh();
		uiHero.Refresh(mRefDeathKnightCtrl, mRefHeroInfo, iGroupIndex);
		
		// Section sizes may have changed, so the table is laid out again and the scroll is
		// returned to its start.
		ControlTable.repositionNow = true;
		ControlScroll.ResetPosition();
		
		cachedGameObject.SetActive(true);
	}
	public void CloseUI()
	{
		uiEvolution.ClearData();
		uiEnchant.ClearData();
		
		ControlTable.repositionNow = true;
		ControlScroll.ResetPosition();
		
		cachedGameObject.SetActive(false);
	}
	
	public void Refresh()
	{
		uiEnchant.Refresh();
		uiEvolution.Refresh();
		uiHero.Refresh(mRefDeathKnightCtrl, mRefHeroInfo, iGroupIndex);
	}
	
	public void NextEnchant()
	{
		// The enchant section advances itself; the other two sections are refreshed afterwards so
		// they show the new state.
		uiEnchant.DoNextEnchant();
		uiEvolution.Refresh();
		uiHero.Refresh(mRefDeathKnightCtrl, mRefHeroInfo, iGroupIndex);
	}
	
	public void OnClickContractSlot()
	{
		uiEvolution.ToggleExpandSlot();
		ControlTable.repositionNow = true;
	}
	
	public void OnClickGrowthSlot()
	{
		uiEnchant.ToggleExpandSlot();
		ControlTable.repositionNow = true;
	}
}
