/*
 * Shows a popup that lists reward items, one per icon slot, up to the number of slots the prefab
 * has. The instance property returns a popup already in the scene, or else instantiates and
 * initializes one from an asset bundle. Awake and OnDestroy keep the static reference pointing at
 * one live component. OpenUI opens the window and fills slots in order through UpdateReward, which
 * looks up each item's resource record and styles the slot by item type. It then hides the
 * leftover slots with SetEmptyReward and lays the grid out again.
 */
using System;
using UnityEngine;

public class Popup_PlusItemReward : SingletonUiInterface
{
	[SerializeField]
	private GameObject[] GmItems;

	[SerializeField]
	private UISprite[] SpSlotLine;

	[SerializeField]
	private UISprite[] SpItemIcon;

	[SerializeField]
	private UISprite[] SpGrade;

	[SerializeField]
	private UILabel[] LbItemName;

	[SerializeField]
	private UILabel[] LbItemCount;

	[SerializeField]
	private UISprite[] SpSlotBG;

	[SerializeField]
	private UIGrid ItemGrid;

	protected static Popup_PlusItemReward s_Instance;

	/// <summary>
	/// Lookup order is the cached reference, then any popup in the scene, then a fresh copy loaded
	/// by the type's name; only a loaded copy gets Init here.
	/// </summary>
	public static Popup_PlusItemReward instance
	{
		get
		{
			if (Popup_PlusItemReward.s_Instance == null)
			{
				Popup_PlusItemReward.s_Instance = (UnityEngine.Object.FindObjectOfType(typeof(Popup_PlusItemReward)) as Popup_PlusItemReward);
			}
			if (Popup_PlusItemReward.s_Instance == null)
			{
				GameObject original = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroCombine, typeof(Popup_PlusItemReward).Name, ResourceManager.StringKeys.ext, false);
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original);
				Popup_PlusItemReward.s_Instance = (gameObject.GetComponent(typeof(Popup_PlusItemReward)) as Popup_PlusItemReward);
				Popup_PlusItemReward.s_Instance.Init();
			}
			return Popup_PlusItemReward.s_Instance;
		}
	}

	/// <summary>
	/// Clearing the static lets the next use of instance find or load a new popup instead of
	/// holding a destroyed one.
	/// </summary>
	public void OnDestroy()
	{
		Popup_PlusItemReward.s_Instance = null;
	}

	/// <summary>
	/// The first instance to wake becomes the shared one; a later duplicate destroys only this
	/// component, not its GameObject.
	/// </summary>
	protected virtual void Awake()
	{
		if (Popup_PlusItemReward.s_Instance == null)
		{
			Popup_PlusItemReward.s_Instance = base.cachedGameObject.GetComponent<Popup_PlusItemReward>();
		}
		else if (Popup_PlusItemReward.s_Instance != this)
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	public override void Init()
	{
		base.Init();
	}

	public void OpenUI(int[] itemList, ResultDelegate result = null)
	{
		base.OpenWindow(result);
		// With 5 items and 4 icon slots only the first 4 are shown; with 2 items, slots 2 and 3
		// are emptied by the second loop. The other slot arrays are indexed the same way, so each
		// must be at least as long as SpItemIcon.
		int shownCount = Mathf.Min(itemList.Length, this.SpItemIcon.Length);
		int filledCount = 0;
		for (int i = 0; i < shownCount; i++)
		{
			this.UpdateReward(i, itemList[i]);
			filledCount++;
		}
		for (int j = filledCount; j < this.SpItemIcon.Length; j++)
		{
			this.SetEmptyReward(j);
		}
		this.ItemGrid.Reposition();
	}

	public void OnClick_Close()
	{
		base.CloseWindow(false, false, false);
	}

	/// <summary>
	/// itemIndex is a resource id, not a slot position; an id with no resource record leaves the
	/// slot hidden.
	/// </summary>
	private void UpdateReward(int index, int itemIndex)
	{
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(itemIndex);
		if (resItem != null)
		{
			// A slot, frame or grade hidden at an earlier opening is shown again; the type below
			// hides what it lacks.
			this.GmItems[index].SetActive(true);
			this.SpSlotLine[index].cachedGameObject.SetActive(true);
			this.SpGrade[index].cachedGameObject.SetActive(true);
			this.SpItemIcon[index].spriteName = resItem.IconName;
			// Heroes get grade stars from their birth grade, and a frame line and background from
			// race and constellation.
			if (resItem.Type == ResItem.eType.Hero)
			{
				ResCreature heroCreature = Singleton<ResourceManager>.instance.GetResCreature(resItem.RefIndex);
				this.SpGrade[index].spriteName = Utility.Game.GetGradeStarOfSprite(HeroInfo.GetHeroBirthGrade(heroCreature.Index), 0, heroCreature.Type);
				this.SpGrade[index].AdjustBaseSize();
				this.SpSlotLine[index].spriteName = Utility.Game.GetHeroSlotLineOfSprite(heroCreature.Race);
				this.SpSlotBG[index].spriteName = Utility.Game.GetHeroSlotOfSprite(heroCreature.Constellation);
			}
			else if (resItem.Type == ResItem.eType.Soulstone)
			{
				// Soulstones use the same frame line and background as their hero but show no
				// grade.
				ResCreature soulstoneCreature = Singleton<ResourceManager>.instance.GetResCreature(resItem.RefIndex);
				this.SpSlotLine[index].spriteName = Utility.Game.GetHeroSlotLineOfSprite(soulstoneCreature.Race);
				this.SpSlotBG[index].spriteName = Utility.Game.GetHeroSlotOfSprite(soulstoneCreature.Constellation);
				this.SpGrade[index].cachedGameObject.SetActive(false);
			}
			else if (resItem.Type == ResItem.eType.Item)
			{
				// Items take their grade from the equipment grade of the id and show no frame
				// line; the slot background is left as it is for items and the remaining types.
				this.SpGrade[index].spriteName = Utility.Game.GetGradeStarOfSprite(EquipmentInfo.GetItemGrade(itemIndex), 0, ResCreature.eType.None);
				this.SpGrade[index].AdjustBaseSize();
				this.SpSlotLine[index].cachedGameObject.SetActive(false);
			}
			else
			{
				this.SpSlotLine[index].cachedGameObject.SetActive(false);
				this.SpGrade[index].cachedGameObject.SetActive(false);
			}
			this.LbItemName[index].text = resItem.Name;
			ResItem.eType type = resItem.Type;
			// Only these six types show the record's count; any other type shows a count of one.
			if (type == ResItem.eType.Hero || type == ResItem.eType.Item || type == ResItem.eType.Spell || type == ResItem.eType.Soulstone || type == ResItem.eType.SpellsBook || type == ResItem.eType.ARCANUM)
			{
				this.LbItemCount[index].text = Utility.Game.GetMultiPlyValueFormat(resItem.iCount);
			}
			else
			{
				this.LbItemCount[index].text = Utility.Game.GetMultiPlyValueFormat(1);
			}
		}
		else
		{
			this.SetEmptyReward(index);
		}
	}

	private void SetEmptyReward(int index)
	{
		// Hides the slot; UpdateReward shows it again when a later opening fills it.
		if (this.GmItems[index].activeSelf)
		{
			this.GmItems[index].SetActive(false);
		}
	}
}
