/*
 * Lists the members in a raid boss kill record, one row each, in a grid. OpenPopup stores the
 * list, opens the window and then builds the rows. The rows are pooled across openings: the pool
 * only grows, and any surplus rows are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_RaidBossDiedInfo : SingletonUiInterface
{
	protected static Popup_RaidBossDiedInfo s_Instance = null;
	
	/// <summary>
	/// Pooled row components; the pool keeps its size across openings.
	/// </summary>
	List<UIBossKlllMember>						BossKillMembers = new List<UIBossKlllMember>();
	List<UIBossKlllMember.SBossKillInfo>		ListKillDatas;
	
	public UIGrid			grid;
	
	

	/////////////////////////////////////////////////
	// Singleton
	/////////////////////////////////////////////////
	public static Popup_RaidBossDiedInfo instance
	{
		get 
		{
			if (s_Instance == null)
				s_Instance = FindObjectOfType(typeof(Popup_RaidBossDiedInfo)) as Popup_RaidBossDiedInfo;
			
			if(s_Instance == null)
			{
				GameObject	NewObject = GameObject.Instantiate( ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuild, typeof(Popup_RaidBossDiedInfo).Name, ResourceManager.StringKeys.ext) ) as GameObject;
				s_Instance = NewObject.GetComponent(typeof(Popup_RaidBossDiedInfo)) as Popup_RaidBossDiedInfo;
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
			s_Instance = cachedGameObject.GetComponent<Popup_RaidBossDiedInfo>();
		else if (s_Instance != this)
			Destroy(this);
	}

	/////////////////////////////////////////////////
	// Menu
	/////////////////////////////////////////////////
	public void OpenPopup(List<UIBossKlllMember.SBossKillInfo> InListKillDatas, ResultDelegate resultDele=null)
	{
		ListKillDatas = InListKillDatas;
		OpenWindow(resultDele);
		
		CreateKilledMembers();
	}
	
	/////////////////////////////////////////////////
	// Function
	/////////////////////////////////////////////////
	void CreateKilledMembers()
	{
		// Only the shortfall is instantiated: with 5 pooled rows and 8 entries, 3 rows are added.
		if( BossKillMembers.Count < ListKillDatas.Count )
		{
			Transform tr_Parent = grid.transform;
			Object objPrefab =  UIBossKlllMember.GetPrefab_UIBossKillMember();
			
			int AddCount = ListKillDatas.Count - BossKillMembers.Count;
			for( int i = 0; i < AddCount ; ++i )
			{
				GameObject	go = GameObject.Instantiate( objPrefab ) as GameObject;
				Transform	tr = go.transform;
				// Each new row is parented to the grid and has its local transform reset, so the
				// grid alone lays it out.
				tr.parent = tr_Parent;
				tr.localPosition = Vector3.zero;
				tr.localRotation = Quaternion.identity;
				tr.localScale = Vector3.one;
				UIBossKlllMember	com = go.GetComponent<UIBossKlllMember>();
				BossKillMembers.Add( com );
				
			}
		}
		
		for( int i = 0; i < BossKillMembers.Count; ++i )
		{
			// Surplus rows are hidden; SetData shows a filled row again, so a row hidden on an
			// earlier opening is shown once it is filled.
			if(ListKillDatas.Count <= i)
			{
				BossKillMembers[i].gameObject.SetActive(false);
				continue;
			}
			// Row numbers start at 1, so entry i is shown with the number i+1.
			BossKillMembers[i].SetData( i+1, ListKillDatas[i] );
		}
		
		// Asks the grid to lay out the rows again after their count or visibility changes.
		grid.repositionNow = true;
	}

}
