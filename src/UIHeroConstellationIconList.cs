/*
 * Shows a tab strip of constellations for a hero's upgrade line, where each tab maps to a creature
 * group index. InitUI stores the selection callback, resets the tabs, allocates ConstellationList
 * to match the sprite array and hides the strip, so it must run before OpenUI. OpenUI rebuilds the
 * tab icons when the group's upgrade ID changes, refreshes the red dots, highlights the tab whose
 * group matches and shows the strip. Choosing a tab reports the mapped group index through the
 * callback. CloseUI discards the mapping so that the next OpenUI reloads it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 별자리 전용 리스트;
/// </summary>
public class UIHeroConstellationIconList : MonoBehaviour {
	// Cache
	protected GameObject mGo;
	[HideInInspector]
	public new GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }

	/// <summary>
	/// The values are compared with group indices in OpenUI and passed to the selection callback.
	/// </summary>
	private Dictionary<ResCreature.eConstellation, int>		DicConstellationTables; // <타입, 아이템인덱스>;

	private ResCreature.eConstellation[] ConstellationList = null;

	[SerializeField]
	private SimpleTabs					ConstellationTabs;
	[SerializeField]
	private UISprite[]					SpConstellationList;
	[SerializeField]
	private GameObject[]				GmRedDot;

	private IntDelegate					OnSelectedHeroIndex;

	/// <summary>
	/// The upgrade ID whose icons are laid out at the moment; it starts at 0.
	/// </summary>
	private int							iSelectedUpgradeID;

	public void InitUI(IntDelegate CallbackSelectHeroIndex) {
		OnSelectedHeroIndex = CallbackSelectHeroIndex;

		ConstellationTabs.CurrentTab = 0;
		ConstellationTabs.Init(false);
		ConstellationTabs.SelectedCallback = OnSelectConstellationTab;

		if (ConstellationList == null) {
			ConstellationList = new ResCreature.eConstellation[SpConstellationList.Length];
			System.Array.Clear(ConstellationList, 0, ConstellationList.Length);
		}

		if (cachedGameObject.activeSelf) cachedGameObject.SetActive(false);
	}

	public void OpenUI(int InGroupIndex, bool isDeathKnight) {
		// 별자리가 바꼈으면 업데이트;
		UpdateConstellationTabs(InGroupIndex);
		UpdateCanRewardRedDot(isDeathKnight);

		for (int i = 0; i < ConstellationList.Length; ++i) {
			ResCreature.eConstellation currentConstellation = ConstellationList[i];
			// The first constellation mapped to the requested group is highlighted. If none
			// matches, the tab image is left as it was.
			if (DicConstellationTables.ContainsKey(currentConstellation) && DicConstellationTables[currentConstellation] == InGroupIndex) {
				ConstellationTabs.ChangeTabImage(i);
				break;
			}
		}

		if (cachedGameObject.activeSelf == false)
			cachedGameObject.SetActive(true);
	}

	public void CloseUI() {
		// Setting the dictionary to null makes UpdateConstellationTabs reload it even when the
		// upgrade ID has not changed.
		DicConstellationTables = null;
		cachedGameObject.SetActive(false);
	}

	private void UpdateConstellationTabs(int InGroupIndex) {
		ResCreature creatureInfo = Singleton<ResourceManager>.instance.GetResCreature(InGroupIndex);

		// A new upgrade ID rebuilds both the icons and the dictionary. Otherwise the dictionary is
		// reloaded only when CloseUI has cleared it.
		if (iSelectedUpgradeID != creatureInfo.UpgradeID) {
			UpdateConstellationIconList(creatureInfo.UpgradeID);
		}

		if (DicConstellationTables == null) {
			DicConstellationTables = Singleton<ResourceManager>.instance.GetConstellationHeroItem(iSelectedUpgradeID);
		}
	}

	public void UpdateCanRewardRedDot( bool isDeathKnight ) {
		// A tab's dot is shown when the pictorial reward for its group can be taken, and hidden in
		// every other case, including unmapped tabs. GmRedDot needs at least as many entries as
		// ConstellationList.
		if (GmRedDot != null && GmRedDot.Length > 0) {
			for (int i = 0; i < ConstellationList.Length; i++) {
				ResCreature.eConstellation currentConstellation = ConstellationList[i];
				if (DicConstellationTables.ContainsKey(currentConstellation)) {
					int creatureGroupIndex = DicConstellationTables[currentConstellation];
					if (Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(creatureGroupIndex, isDeathKnight)) {
						if (GmRedDot[i].activeSelf == false) {
							GmRedDot[i].SetActive(true);
						}
						continue;
					}
				}

				if (GmRedDot[i].activeSelf) {
					GmRedDot[i].SetActive(false);
				}
			}
		}
	}

	public void OnSelectConstellationTab(int index) {
		if (OnSelectedHeroIndex == null) {
			return;
		}

		// The tab index selects the constellation, and a constellation with no mapping triggers no
		// callback.
		ResCreature.eConstellation selectConstellation = ConstellationList[index];
		if (DicConstellationTables.ContainsKey(selectConstellation)) {
			OnSelectedHeroIndex(DicConstellationTables[selectConstellation]);
		}
	}

	private void UpdateConstellationIconList(int InUpgradeID) {
		iSelectedUpgradeID = InUpgradeID;
		// 별자리 세팅; 어떤 형태로 출력할지 리스트 순서 고정시키기;
		System.Array.Clear(ConstellationList, 0, ConstellationList.Length);

		// Tab order follows the dictionary's enumeration order. Entries beyond the number of keys
		// keep the cleared enum value, and the array must have room for every key.
		DicConstellationTables = Singleton<ResourceManager>.instance.GetConstellationHeroItem(InUpgradeID);
		var iter = DicConstellationTables.GetEnumerator();
		{
			int i = 0;
			while (iter.MoveNext()) {
				ConstellationList[i++] = iter.Current.Key;
			}
		}
		iter.Dispose();

		for (int i = 0; i < ConstellationList.Length; ++i) {
			// Every sprite receives an icon name, including the sprites for the leftover cleared
			// entries.
			SpConstellationList[i].spriteName = ButtonConstellation.GetIconName(ConstellationList[i]);
		}
	}
}
