/*
 * Shows a fixed table of ten raid reward rows in a grid. The rows are built once, in Init, which
 * the instance getter calls when it instantiates the prefab. OpenPopup only opens the window.
 */
using UnityEngine;

public class Popup_RaidRewards : SingletonUiInterface
{
	protected static Popup_RaidRewards s_Instance = null;
	public UIGrid	RewardGrid;
	
	
	/////////////////////////////////////////////////
	// Singleton
	/////////////////////////////////////////////////
	public static Popup_RaidRewards instance
	{
		get 
		{
			if (s_Instance == null)
				s_Instance = FindObjectOfType(typeof(Popup_RaidRewards)) as Popup_RaidRewards;
			
			if(s_Instance == null)
			{
				GameObject	NewObject = GameObject.Instantiate( ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuild, typeof(Popup_RaidRewards).Name, ResourceManager.StringKeys.ext) ) as GameObject;
				s_Instance = NewObject.GetComponent(typeof(Popup_RaidRewards)) as Popup_RaidRewards;
				s_Instance.Init();
			}
			return s_Instance;
		}
	}
	
	public void OnDestroy()
	{
		s_Instance = null;
	}
	
	protected virtual void Awake()
	{
		// Retrieve singleton reference in editor
		if (s_Instance == null)
			s_Instance = cachedGameObject.GetComponent<Popup_RaidRewards>();
		else if (s_Instance != this)
			Destroy(this);
	}
	
	
	public override void Init()
	{
		base.Init();
		// The rows are created here rather than in OpenPopup, so they are not rebuilt on each
		// opening.
		CreateRewards();
	}
	
	
	/////////////////////////////////////////////////
	// Function
	/////////////////////////////////////////////////
	public void OpenPopup(ResultDelegate resultDele=null)
	{
		OpenWindow(resultDele);
	}
	
	
	void CreateRewards()
	{
		Transform	tr_Parent = RewardGrid.transform;
		
		// Rows are added only when the grid has no children, so a second Init call does not
		// duplicate them.
		if( tr_Parent.childCount <= 0 )
		{
			Object objPrefab =  UIRaidReward.GetPrefab_UIRaidReward();
			
			for( int i = 0; i < 10; ++i )
			{
				GameObject	go = GameObject.Instantiate( objPrefab ) as GameObject;
				Transform	tr = go.transform;
				tr.parent = tr_Parent;
				tr.localPosition = Vector3.zero;
				tr.localRotation = Quaternion.identity;
				tr.localScale = Vector3.one;
				UIRaidReward	com = go.GetComponent<UIRaidReward>();
				// Each row gets its 1-based position, from 1 to 10.
				com.SetData(i+1);
			}
		}
		
		// Asks the grid to lay out the rows again, whether or not new rows were added.
		RewardGrid.repositionNow = true;
	}
	
}
