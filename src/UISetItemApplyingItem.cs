using UnityEngine;
using System;
using System.Collections.Generic;

public class UISetItemApplyingItem : MonoBehaviour
{
	private Transform mTrans;
	protected GameObject mGo;

	private static readonly string strNameColor = "[FC9D3F]";
	private static readonly string strTotalColor = "[00FF00]";

	public UILabel LbDesc;
	public UIEquipments[] uiEquipments;

	/// <summary>Transform cached for faster access. It's actually a lot faster to use 'cachedTransform' instead of 'transform'.</summary>
	[HideInInspector]public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	/// <summary>Game object cached for faster access. It's actually a lot faster to use 'cachedGameObject' instead of 'gameObject'.</summary>
	[HideInInspector] public new GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	/// <summary>
	/// 장비를 장착했을 때 세트 장비를 착용한 여부에 따른 표시 UI 갱신
	/// </summary>
	public void SetSetItemData(HeroInfo hInfo, ResSetOption resSetOption)
	{
		// Equipment slots beyond the matched set pieces are hidden.
		List<EquipmentInfo> eInfo = hInfo.GetEquipSetItem_Slot(UIHeroMngMain.iSelectedEquipSlotNum, resSetOption);
		for(int i = 0; i < uiEquipments.Length; i++)
		{
			if(i < eInfo.Count)
			{
				if (!uiEquipments[i].cachedGameObject.activeSelf)
					uiEquipments[i].cachedGameObject.SetActive(true);
				uiEquipments[i].SetData(eInfo[i]);
			}
			else
			{
				if (uiEquipments[i].cachedGameObject.activeSelf)
					uiEquipments[i].cachedGameObject.SetActive(false);
			}
		}
		// The shared builder is reset before and after use because other screens write to it too.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(strNameColor);
		Utility.Game.sharedSB.Append(resSetOption.SetName);
		Utility.Game.sharedSB.Append(Utility.Game.stringColon);
		Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
		Utility.Game.sharedSB.Append(Utility.Game.endColor);

		// 세트 개수
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.EquipSet), resSetOption.SetCount);
		Utility.Game.sharedSB.Append(Utility.Game.stringColon);
		Utility.Game.sharedSB.Append(Utility.Game.stringSpace);

		// 세트능력치가 2개 이상 가능하도록
		Utility.Game.sharedSB.Append(resSetOption.GetDisplayOptionValue(0));

		// 세트능력치가 2개 이상 가능하도록
		for (int i = 1; i < resSetOption.StatOptions.Length; ++i)
		{
			Utility.Game.sharedSB.Append(Utility.Game.stringComma);
			Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
			Utility.Game.sharedSB.Append(resSetOption.GetDisplayOptionValue(i));
		}

		// 세트가 여러 번 적용되면 합계 표시
		int iMultiplyNum = eInfo.Count / resSetOption.SetCount;
		// A single applied set shows no total, since it equals the listed values.
		if(iMultiplyNum > 1)
		{
			Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
			Utility.Game.sharedSB.Append(strTotalColor);
			Utility.Game.sharedSB.Append(Utility.MathEvaluator.str_bracket_start);
			Utility.Game.sharedSB.Append(Localization.Get(LocKeys.TotalColon));
			Utility.Game.sharedSB.Append(Utility.Game.GetDisplayItemOptionValue(resSetOption.StatOptions[0].option, resSetOption.StatOptions[0].Value * iMultiplyNum, false));
			
			// 세트능력치가 2개 이상 가능하도록
			for (int i = 1; i < resSetOption.StatOptions.Length; ++i)
			{
				Utility.Game.sharedSB.Append(Utility.Game.stringComma);
				Utility.Game.sharedSB.Append(Utility.Game.stringSpace);
				Utility.Game.sharedSB.Append(Utility.Game.GetDisplayItemOptionValue(resSetOption.StatOptions[i].option, resSetOption.StatOptions[i].Value * iMultiplyNum, false));
			}

			Utility.Game.sharedSB.Append(Utility.MathEvaluator.str_bracket_end);
			Utility.Game.sharedSB.Append(Utility.Game.endColor);
		}

		LbDesc.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
	}
}
