/*
 * Displays one equipment slot. SetData fills the icon, grade star, enchant slot background,
 * enchant label, spell grade and name, and the equipped, hold and new markers, either from an
 * EquipmentInfo or from a bare item index. Both SetData overloads first hide any attached check
 * mark. The item-index form sets eInfo to null, so IsEmpty reports true and Refresh leaves the
 * slot as it is. A click plays the touch sound and calls eventDele with the shown info, or, when
 * eventDele is unset, calls selectOptionDele with the stored item index. SUIEquipments_Grid gives
 * the slot components under one parent the same callbacks and refreshes them together.
 */
using UnityEngine;

public class UIEquipments : MonoBehaviour 
{
	public delegate void SelectCallback(EquipmentInfo eInfo);
	/// <summary>
	/// OnClick points this at the clicked slot just before calling eventDele and sets it back to
	/// null afterwards, so the callback can tell which slot was pressed.
	/// </summary>
	public static UIEquipments current;

	[HideInInspector]
	public SelectCallback eventDele;
	[HideInInspector]
	public IntDelegate selectOptionDele;

	protected GameObject mGo;
	protected Transform mTrans;

	[HideInInspector]
	public EquipmentInfo eInfo;

	public UISprite SpIcon;
	// Single, Double Slot
	public UISprite SpSlotBG;
	// Grade
	public UISprite SpIconStar;
	public UILabel LbEnchant;

	public UISprite SpSpellGrade;
	public UILabel LbSpellName;
	public GameObject GoEquips;
		
	public UISprite SpHold;

	public UISprite SpNewMark;
	/// <summary>
	/// Item index stored by the index-based SetData. OnClick passes it to selectOptionDele.
	/// </summary>
	int eIndex;					// Equip Index
	/// <summary>
	/// Check mark currently parented under this slot. ClearCheckMark hides it and drops the
	/// reference but does not reparent it.
	/// </summary>
	GameObject CheckMark;

	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) 
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	[HideInInspector]
	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) 
			{
				mTrans = transform;
			}
			return mTrans;
		}
	}

	public void SetData(EquipmentInfo info)
	{
		ClearCheckMark();

		eInfo = info;
		if (eInfo == null) return;
		
		// Icon Image
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem( eInfo.index );
		SpIcon.spriteName = resItem.IconName;
		
		// Star
		int iSpiritGrade = eInfo.grade;	// 0, 1, 2, 3, 4
		// Sealed items take star variant 1 and unsealed ones variant 0.
		if (info.isSeal)
			SpIconStar.spriteName = Utility.Game.GetGradeStarOfSprite(iSpiritGrade, 1);
		else
			SpIconStar.spriteName = Utility.Game.GetGradeStarOfSprite(iSpiritGrade, 0);

		SpIconStar.AdjustBaseSize();

		// Slot
		int iEnchant = eInfo.enchant;
		SpSlotBG.spriteName = Utility.Game.GetItemSlotOfSprite(iEnchant);

		// Slot Count
		UIEquipmentInfoSetter.SetEnchant(LbEnchant, iEnchant);

		// On-Off Hero
		if (GoEquips != null)
			GoEquips.SetActive(eInfo.isEquip);

		// Holded Equip
		if (SpHold != null)
		{
			bool active;

			if (eInfo.isHold)
				active = true;
			else
				active = false;

			// SetActive is called only when the state actually changes.
			if (SpHold.cachedGameObject.activeSelf != active)
				SpHold.cachedGameObject.SetActive(active);
		}

		if (SpNewMark != null)
		{
			SpNewMark.cachedGameObject.SetActive( eInfo.isNew );
		}

		// The one-argument SetSpellData reads the main option from eInfo, which the early return
		// above guarantees is not null here.
		SetSpellData( info.Spell );
	}

	public void SetData(int iItemIndex, eITEMOPTION mainOp = eITEMOPTION.NONE, int iEnchant = 1, int iSpellIndex = 0)
	{
		ClearCheckMark();
		
		// A null eInfo means IsEmpty returns true, Refresh skips this slot, and OnClick passes
		// null to eventDele.
		eInfo = null;

		if (SpHold != null && SpHold.cachedGameObject.activeSelf)
			SpHold.cachedGameObject.SetActive(false);
		
		// Icon Image
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem( iItemIndex );
		SpIcon.spriteName = resItem.IconName;

		// Star
		int grade = EquipmentInfo.GetItemGrade(iItemIndex);
		SpIconStar.spriteName = Utility.Game.GetGradeStarOfSprite(grade, 0);
		SpIconStar.AdjustBaseSize();

		// Slot
		SpSlotBG.spriteName = Utility.Game.GetItemSlotOfSprite(iEnchant);

		// Slot Count
		UIEquipmentInfoSetter.SetEnchant(LbEnchant, iEnchant);

		ResSpellOption resSpellOption = Singleton<ResourceManager>.instance.GetResSpellOption(iSpellIndex);
		SetSpellData(resSpellOption, mainOp );

		eIndex = iItemIndex;

		if (GoEquips != null)
			GoEquips.SetActive(false);
	}

	public void SetSpellData(ResSpellOption resSpell)
	{
		SetSpellData( resSpell, eInfo.GetMainOption().option );
	}

	public void SetSpellData(ResSpellOption resSpell, eITEMOPTION mainOp )
	{
		// Grade Sprite
		if (SpSpellGrade)
			SpSpellGrade.spriteName = resSpell != null ? Utility.Game.GetSpellGradeSprite(resSpell.Grade) : string.Empty;

		if (LbSpellName)
		{
			LbSpellName.text = resSpell != null ? Utility.Game.GetSpellNameWithGrade(resSpell) : string.Empty;
			// Clears the shared builder so that its next user starts from empty text.
			Utility.Game.sharedSB.Length = 0;
		}
	}
	
	public bool IsEmpty()
	{
		return eInfo == null;
	}
	
	public bool IsSeal()
	{
		bool bRet = true;	// Unused Condition is Ignored, No Warning  (Just False = != True)
		return eInfo != null && eInfo.isSeal == bRet;
	}

	/// <summary>
	/// Parents the object under this slot at unit scale and zero local position, shows it, and
	/// records it so that ClearCheckMark or the next SetData can hide it. Nothing happens when
	/// obj.go is null.
	/// </summary>
	public void SetCheckMark(CachedObject obj)
	{
		if (obj.go != null)
		{
			obj.tr.parent = this.cachedTransform;
			obj.tr.localScale = Vector3.one;
			obj.tr.localPosition = Vector3.zero;
			obj.go.SetActive(true);
			CheckMark = obj.go;
		}
	}	

	public void SetCheckMark(GameObject obj)
	{
		if (obj != null)
		{
			Transform tr = obj.transform;
			tr.parent = this.cachedTransform;
			tr.localScale = Vector3.one;
			tr.localPosition = Vector3.zero;
			obj.SetActive(true);
			CheckMark = obj;
		}
	}
	
	public void ClearCheckMark()
	{
		if (CheckMark != null)
		{
			CheckMark.SetActive(false);
			CheckMark = null;
		}
	}

	public void SetColor(Color col)
	{
		SpIcon.color = col;
		SpSlotBG.color = col;
		SpIconStar.color = col;
	}

	/// <summary>
	/// Reapplies the current EquipmentInfo so changes made to that object in place become visible.
	/// </summary>
	public void Refresh()
	{
		if (eInfo != null)
			SetData(eInfo);
	}

	void OnClick()
	{
		if ( eventDele != null )
		{
			Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);

			current = this;
			eventDele(eInfo);
			current = null;
		}
		else if ( selectOptionDele != null )
		{
			Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);
			selectOptionDele(eIndex);
		}
	}
}

/// <summary>
/// Holds the slot components found under one container object, all wired to the same callbacks.
/// </summary>
public struct SUIEquipments_Grid
{
	public GameObject cachedGameObject;

	public UIEquipments[] EquipItems;

	public SUIEquipments_Grid(
		GameObject go, 
		UIEquipments.SelectCallback callback,
		int Count,
		IntDelegate dele = null)
	{
		cachedGameObject = go;

		Transform tr = go.transform;
		EquipItems = new UIEquipments[Count];

		// Slots are taken in child order, so EquipItems[i] is the i-th child of go. Both delegates
		// are assigned, and OnClick uses eventDele first whenever it is set.
		for ( int i = 0; i < tr.childCount; ++i)
		{
			EquipItems[i] = tr.GetChild(i).GetComponent<UIEquipments>();
			EquipItems[i].eventDele = callback;
			EquipItems[i].selectOptionDele = dele;
		}
	}

	public void Refresh()
	{
		for (int i = 0; i < EquipItems.Length; ++i)
		{
			EquipItems[i].Refresh();
		}
	}
}
