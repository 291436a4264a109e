/*
 * Shows reward notices one after another. `ShowRewardables` copies a title and description for
 * each displayable quest and each rewardable mission into two static buffers, and removes those
 * entries from their source lists. If anything was collected, it opens the popup and plays each
 * entry for 2.5 seconds with a sound, then closes the popup with the close sound muted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup_RewardableNotifier : SingletonUiInterface
{
	protected static Popup_RewardableNotifier s_Instance;
	
	[SerializeField] GameObject PnParent;
	[SerializeField] UILabel LbTitle;
	[SerializeField] UILabel LbDesc;
	
	/// <summary>
	/// These two buffers run in parallel: the same index holds one entry's title and its
	/// description.
	/// </summary>
	static List<string> _titleBuffer = new List<string>();
	static List<string> _descriptionBuffer = new List<string>();
	
	public override void Init()
	{
		base.Init();
	}
	
	public static void ShowRewardables()
	{
		_titleBuffer.Clear();
		_descriptionBuffer.Clear();
		
		var count = 0;
		
		count += _AddQuests();
		count += _AddMissions();
		
		if (count > 0)
		{
			instance._Show();
		}
	}
	
	void _Show()
	{
		OpenWindow(null);
		StartCoroutine(_Play());
	}
	
	static int _AddQuests()
	{
		var quests = Singleton<AccountInfo>.instance.Quest.DisplayQuestList;
		
		var count = 0;
		
		// The scan restarts after each removal because `RemoveAt` shifts the later indices. It
		// stops after a full pass finds nothing. With two displayable quests A and B, the first
		// pass takes A, the second takes B and the third ends the loop.
		while(true)
		{
			var found = false;
			
			for (int i = 0; i < quests.Count; ++i)
			{
				var quest = quests[i];
				var resQuest = Singleton<ResourceManager>.instance.GetResQuest(quest.index);
				
				if(resQuest.CanDisplayPopupQuest())
				{					
					var res = Singleton<ResourceManager>.instance.GetResQuest(quest.index);
					_titleBuffer.Add(res.Title);
					
					Utility.Game.sharedSB.Length = 0;
					Utility.Game.sharedSB.Append(Utility.Game.GetQuestCategoryName(res.Category));
					Utility.Game.sharedSB.Append("\n");
					Utility.Game.sharedSB.Append(res.GetQuestData(quest.level).Desc);
					_descriptionBuffer.Add(Utility.Game.sharedSB.ToString());
					
					Utility.Game.sharedSB.Length = 0;
					
					// Removing the quest from the display list keeps it from being announced
					// again.
					quests.RemoveAt(i);
					found = true;
					++count;
					
					break;
				}
			}
			
			if (!found) break;
		}
		
		return count;
	}
	
	static int _AddMissions()
	{
		var missionIndice = Singleton<AccountInfo>.instance.missionInfo.GetRewardableNotifyBuffer();
		
		var count = 0;
		
		while(true)
		{
			var found = false;
			
			for (int i = 0; i < missionIndice.Count; ++i)
			{
				int missionIndex = missionIndice[i];
				
				var resMission = Singleton<ResourceManager>.instance.GetMission(missionIndex);
				
				// Mission indices with no resource entry stay in the buffer and are skipped.
				if (null != resMission)
				{						
					_titleBuffer.Add(resMission.mission_name);
					
					Utility.Game.sharedSB.Length = 0;					
					Utility.Game.sharedSB.Append(Localization.Get(LocKeys.SpecialMission));
					Utility.Game.sharedSB.Append("\n");
					Utility.Game.sharedSB.Append(resMission.mission_description);
					_descriptionBuffer.Add(Utility.Game.sharedSB.ToString());
					
					Utility.Game.sharedSB.Length = 0;
					
					missionIndice.RemoveAt(i);
					++count;
					
					found = true;
					break;
				}	
			}
			
			if (!found) break;
		}		
		
		return count;
	}
	
	IEnumerator _Play()
	{
		const float duration = 2.5f;
		
		var i = 0;
		
		// `i` is always 0, so the entries play in insertion order, quests before missions.
		while(_titleBuffer.Count > 0)
		{
			LbTitle.text = _titleBuffer[i];
			LbDesc.text = _descriptionBuffer[i];
			PnParent.SetActive(true);
			
			_titleBuffer.RemoveAt(i);
			_descriptionBuffer.RemoveAt(i);
			
			Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_looby_result_complete, eSoundType.SoundsUI);
			yield return new WaitForSeconds(duration);
			PnParent.SetActive(false);
		}
		
		// The second argument mutes the close sound.
		CloseWindow(false, true);
	}

	/// <summary>
	/// This getter is private. Other code reaches the popup only through `ShowRewardables`.
	/// </summary>
	static Popup_RewardableNotifier instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_RewardableNotifier)) as Popup_RewardableNotifier;	
			}
	
			if(s_Instance == null)
			{
				GameObject go = (GameObject)Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UILobby, (typeof(Popup_RewardableNotifier)).Name, ResourceManager.StringKeys.ext));
				s_Instance = (go.GetComponent(typeof(Popup_RewardableNotifier))) as Popup_RewardableNotifier;				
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
		if(s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_RewardableNotifier>();
		}
		else if(s_Instance != this)
		{
			Destroy(this);
		}
	}
}
