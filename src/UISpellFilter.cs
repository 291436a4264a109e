/*
 * Lets the player filter spells by grade and item option, storing each filter as a bit mask in
 * PlayerPrefs. Toggles are built once, on the first OpenUI. Grade toggle i maps to bit i+1 and
 * option toggle i to bit i+2, so bit n always stands for enum value n. A missing key counts as
 * everything selected, and confirming writes both masks and calls ResultDelegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISpellFilter : MonoBehaviour
{
	/// <summary>
	/// First enum values that get a toggle; they also offset the bit positions in the masks.
	/// </summary>
	public const int OptionStartCount = 2;
	public const int GradeStartCount = 1;

	public EmptyDelegate ResultDelegate;

	[SerializeField] private UIGrid GradeGrid;
	[SerializeField] private UIGrid OptionGrid;

	private List<SimpleCheckToggle> GradeToggles = new List<SimpleCheckToggle>(6);
	private List<SimpleCheckToggle> OptionToggles = new List<SimpleCheckToggle>(Utility.Game.MaxItemOptionCount - OptionStartCount);

	private bool isInit = false;
	private void InitUI()
	{
		if (isInit)
			return;

		InitCheckLists();
		isInit = true;
	}

	private void InitCheckLists()
	{
		//gradelist
		Object nObject_Item_CheckList = SimpleCheckToggle.GetPrefab_SimpleCheckToggle();
		Transform tf = GradeGrid.transform;
		// Creates toggles for grades 1 to 6, six in all, labeled with the grade enum names.
		for (int i = GradeStartCount; i < 7; ++i)
		{
			GameObject goList = Instantiate(nObject_Item_CheckList) as GameObject;
			Transform tr = goList.transform;
			tr.parent = tf;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;

			GradeToggles.Add(goList.GetComponent<SimpleCheckToggle>());
			goList.GetComponent<BoxCollider2D>().size = new Vector2(GradeGrid.cellWidth, 45f);

			UILabel checkLabel = goList.GetComponentInChildren<UILabel>();
			if (checkLabel != null)
			{
				checkLabel.text = ((ResSpellOption.eSpellGrade)i).ToString();
			}
		}
		GradeGrid.repositionNow = true;

		//optionlist
		tf = OptionGrid.transform;
		for (int i = OptionStartCount; i < Utility.Game.MaxItemOptionCount; ++i)
		{
			GameObject goList = Instantiate(nObject_Item_CheckList) as GameObject;
			Transform tr = goList.transform;
			tr.parent = tf;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;

			OptionToggles.Add(goList.GetComponent<SimpleCheckToggle>());
			goList.GetComponent<BoxCollider2D>().size = new Vector2(OptionGrid.cellWidth, 45f);

			UILabel checkLabel = goList.GetComponentInChildren<UILabel>();
			if (checkLabel != null)
			{
				checkLabel.text = GetOptionName((eITEMOPTION)i);
			}
		}
		OptionGrid.repositionNow = true;

		// Leaves the shared builder empty for its next user.
		Utility.Game.sharedSB.Length = 0;
	}

	/// <summary>
	/// Options in the list get a "+" suffix and every other option gets "%". The result is copied
	/// out of the shared builder, so it stays valid after the builder is reused.
	/// </summary>
	private string GetOptionName(eITEMOPTION option)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(Localization.Get(option.ToString()));
		if (option == eITEMOPTION.ATK
			|| option == eITEMOPTION.DEF
			|| option == eITEMOPTION.HP
			|| option == eITEMOPTION.FIGHTBACK
			|| option == eITEMOPTION.MP_REGEN
			|| option == eITEMOPTION.ATK_SPEED
			|| option == eITEMOPTION.HP_REGEN)
		{
			Utility.Game.sharedSB.Append("+");
		}
		else
		{
			Utility.Game.sharedSB.Append("%");
		}

		return Utility.Game.sharedSB.ToString();
	}

	#region Toggles Events
	public void OpenUI(EmptyDelegate result_dele)
	{
		this.ResultDelegate = result_dele;

		InitUI();

		UpdateFilterFlag_Grade();
		UpdateFilterFlag_Option();
		// Toggles are refreshed from the stored masks before the panel is shown.
		this.gameObject.SetActive(true);
	}

	public void OnClickConfirm()
	{
		RecordSpellFilter();

		if (ResultDelegate != null)
			ResultDelegate();

		this.gameObject.SetActive(false);
	}

	#region Grade Toggles
	public void OnClickSelectAll_Grade()
	{
		// int.MaxValue sets bits 0 to 30, turning every toggle on.
		PlayerPrefs.SetInt(Utility.PrefKeys.SpellGradeFlag, int.MaxValue);
		UpdateFilterFlag_Grade();
	}

	public void OnClickDeselectAll_Grade()
	{
		PlayerPrefs.SetInt(Utility.PrefKeys.SpellGradeFlag, 0);
		UpdateFilterFlag_Grade();
	}

	private void UpdateFilterFlag_Grade()
	{
		// Example: mask 0b1010 turns on toggle 0 (bit 1) and toggle 2 (bit 3) and turns off toggle
		// 1 (bit 2).
		int total_mask = PlayerPrefs.HasKey(Utility.PrefKeys.SpellGradeFlag) ? PlayerPrefs.GetInt(Utility.PrefKeys.SpellGradeFlag) : int.MaxValue;
		for (int i = 0; i < GradeToggles.Count; ++i)
		{
			GradeToggles[i].isToggle = (total_mask & (1 << (i + GradeStartCount))) > 0;
		}
	}
	#endregion

	#region Option Toggles
	public void OnClickSelectAll_Option()
	{
		PlayerPrefs.SetInt(Utility.PrefKeys.SpellOptionFlag, int.MaxValue);
		UpdateFilterFlag_Option();
	}

	public void OnClickDeselectAll_Option()
	{
		PlayerPrefs.SetInt(Utility.PrefKeys.SpellOptionFlag, 0);
		UpdateFilterFlag_Option();
	}

	private void UpdateFilterFlag_Option()
	{
		int total_mask = PlayerPrefs.HasKey(Utility.PrefKeys.SpellOptionFlag) ? PlayerPrefs.GetInt(Utility.PrefKeys.SpellOptionFlag) : int.MaxValue;
		for (int i = 0; i < OptionToggles.Count; ++i)
		{
			OptionToggles[i].isToggle = (total_mask & (1 << (i + OptionStartCount))) > 0;
		}
	}
	#endregion

	/// <summary>
	/// Rebuilds both masks from the toggles alone, so bits with no toggle are stored as 0 after
	/// confirming.
	/// </summary>
	private void RecordSpellFilter()
	{
		int tmpInt = 0;

		for (int i = 0; i < GradeToggles.Count; ++i)
		{
			if (GradeToggles[i].isToggle)
			{
				tmpInt |= (1 << (i + GradeStartCount));
			}
		}
		PlayerPrefs.SetInt(Utility.PrefKeys.SpellGradeFlag, tmpInt);

		tmpInt = 0;
		for (int i = 0; i < OptionToggles.Count; ++i)
		{
			if (OptionToggles[i].isToggle)
			{
				tmpInt |= (1 << (i + OptionStartCount));
			}
		}
		PlayerPrefs.SetInt(Utility.PrefKeys.SpellOptionFlag, tmpInt);
	}
	#endregion
}
