/*
 * Shows one cost entry (icon, name, grade stars for heroes, and an owned/required count) and
 * checks whether the account holds enough of it. InitPrice stores the item type, the required
 * count and the sub-values, then calls Refresh, which fills the widgets and also decides whether a
 * hero cost is matched by upgrade ID or by group ID. CheckEnoughPrice relies on that flag, so it
 * expects Refresh to have run first. Gold, arcanum and the three essence types are read straight
 * from the account, while hero costs count owned heroes at or above the grade in iSubValue2.
 * During a tutorial every check passes.
 */
using UnityEngine;

public class UINeedsPrice : MonoBehaviour
{
	[SerializeField] UISprite SpIcon;
	[SerializeField] UISprite SpGrade;

	[SerializeField] UISprite SpGradeBG;

	[SerializeField] UILabel LbName;
	[SerializeField] UILabel LbCount;

	public ResItem.eType eItemType { get; private set;}

	public int iItemIndex { get; private set;}
	public int iSubValue1 { get; private set;}
	public int iSubValue2 { get; private set;}
	int
		iMaxCount;

	bool
		isCheckCoutingFormat,
		isCheckHeroUpgradeID;

	protected GameObject mGo;
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		get
		{ 
			if (mGo == null) {
				mGo = gameObject; 
			}
			return mGo; 
		}
	}

	#region imitate awake to operate excuted by creater
	public void InitPrice(	ResItem.eType InItemType,
	                      	bool InCheckCountingFormat,
	                      	int InMaxCount,
	                      	int InSubValue1,
	                      	int InSubValue2,
	                      	int InItemIndex)
	{
		eItemType = InItemType;
		isCheckCoutingFormat = InCheckCountingFormat;
		iMaxCount = InMaxCount;
		iSubValue1 = InSubValue1;
		iSubValue2 = InSubValue2;
		iItemIndex = InItemIndex;
		Refresh();
	}

	/// <summary>
	/// Resets the data only; the widgets and isCheckHeroUpgradeID keep their last state until the
	/// next InitPrice.
	/// </summary>
	public void ClearPrice()
	{
		eItemType = ResItem.eType.None;
		isCheckCoutingFormat = false;
		iMaxCount =0;
		iSubValue1 = 0;
		iSubValue2 = 0;
		iItemIndex = 0;
	}
	#endregion

	public bool CheckEnoughPrice()
	{
		if(!TutorialManager.isTutorial)
		{
				switch (eItemType)
				{

				   case ResItem.eType.Gold:
						// The comparison is inclusive, so owning exactly iMaxCount passes.
						return Singleton<AccountInfo>.instance.account.Gold >= iMaxCount;
						
				   case ResItem.eType.Hero:
						if (isCheckHeroUpgradeID)
							 return GetSameHeroCountByUpgradeID() >= iMaxCount;
						else
							 return GetSameHeroCountByGroupID() >= iMaxCount;

				   case ResItem.eType.ARCANUM:
						return Singleton<AccountInfo>.instance.account.ArcanumCount >= iMaxCount;

				   case ResItem.eType.LOW_ESSENCE:
						return Singleton<AccountInfo>.instance.account.LowEssenceCount >= iMaxCount;

				   case ResItem.eType.MIDDLE_ESSENCE:
						return Singleton<AccountInfo>.instance.account.MiddleEssenceCount >= iMaxCount;

				   case ResItem.eType.HIGH_ESSENCE:
						return Singleton<AccountInfo>.instance.account.HighEssenceCount >= iMaxCount;

					// Types without a case, including None after ClearPrice, never count as enough
					// outside a tutorial.
					default:
						return false;
				}
		}
		else return true;
	}
	
	public void Refresh()
	{
		if (eItemType == ResItem.eType.Hero)
		{
			int creatureCharID = iItemIndex;
			ResCreature resCreature = null;
			
			// A positive result means iItemIndex is an upgrade ID; otherwise iItemIndex is matched
			// against GroupID, and the creature shown is the one in iSubValue1.
			if (Singleton<ResourceManager>.instance.GetCharIDByUpgradeID(iItemIndex) > 0)
			{
				isCheckHeroUpgradeID = true;
				creatureCharID = Singleton<ResourceManager>.instance.GetCharIDByUpgradeID(iItemIndex);
				resCreature = Singleton<ResourceManager>.instance.GetResCreature(creatureCharID);
				SpGradeBG.spriteName = Utility.Game.GetHeroSlotOfSprite(ResCreature.eConstellation.None);
			}
			else
			{
				isCheckHeroUpgradeID = false;
				creatureCharID = iSubValue1;
				resCreature = Singleton<ResourceManager>.instance.GetResCreature(creatureCharID);
				SpGradeBG.spriteName = Utility.Game.GetHeroSlotOfSprite(resCreature.Constellation);
			}

			LbName.text = resCreature.Name;
			SpIcon.spriteName = resCreature.IconName;
			// iSubValue2 is the grade drawn in stars, and the count methods use the same grade as
			// their minimum.
			SpGrade.spriteName = Utility.Game.GetGradeStarOfSprite(iSubValue2, HeroInfo.GetHeroAwake(creatureCharID), resCreature.Type);
			SpGrade.AdjustBaseSize();

			if (!SpGrade.cachedGameObject.activeSelf)
				SpGrade.cachedGameObject.SetActive(true);
			if (!SpGradeBG.cachedGameObject.activeSelf)
				SpGradeBG.cachedGameObject.SetActive(true);
		}
		else
		{
			var item = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);

			LbName.text = item.Name;
			SpIcon.spriteName = item.IconName;
			
			if (SpGrade.cachedGameObject.activeSelf)
				SpGrade.cachedGameObject.SetActive(false);
			if (SpGradeBG.cachedGameObject.activeSelf)
				SpGradeBG.cachedGameObject.SetActive(false);
		}

		// haveValue stays 0 for any type outside this switch.
		if (!TutorialManager.isTutorial)
		{
			var accountInfo = Singleton<AccountInfo>.instance;
			int haveValue = 0;
			switch (eItemType)
			{
			case ResItem.eType.Gold:
				haveValue = accountInfo.account.Gold;
				break;
				
			case ResItem.eType.Hero:
				if (isCheckHeroUpgradeID)
					haveValue = GetSameHeroCountByUpgradeID();
				else
					haveValue = GetSameHeroCountByGroupID();
				break;
				
			case ResItem.eType.ARCANUM:
				haveValue = accountInfo.account.ArcanumCount;
				break;
				
			case ResItem.eType.LOW_ESSENCE:
				haveValue = accountInfo.account.LowEssenceCount;
				break;
				
			case ResItem.eType.MIDDLE_ESSENCE:
				haveValue = accountInfo.account.MiddleEssenceCount;
				break;
				
			case ResItem.eType.HIGH_ESSENCE:
				haveValue = accountInfo.account.HighEssenceCount;
				break;
			}

			// need count format "1/1" 
			// multiply "X 1" 
			if (isCheckCoutingFormat)
				LbCount.text = Utility.Game.GetCountFormat(haveValue, iMaxCount, true);
			else
				LbCount.text = Utility.Game.GetMultiPlyValueFormat(iMaxCount);
		}
		else
		{
			// In a tutorial the count is shown as already met, as max over max.
			if (isCheckCoutingFormat)
				LbCount.text = Utility.Game.GetCountFormat(iMaxCount, iMaxCount, false);
			else
				LbCount.text = Utility.Game.GetMultiPlyValueFormat(iMaxCount);
		}
	}

	/// <summary>
	/// Counts owned heroes from the tutorial-aware list whose creature has GroupID equal to
	/// iItemIndex and whose grade is at least iSubValue2, leaving out heroes with DeathKnightLevel
	/// above zero. Example: a requirement of grade 3 counts heroes of grade 3 and 4 but not 2.
	/// </summary>
	int GetSameHeroCountByGroupID()
	{
		int count = 0;
		foreach (var element in Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial())
		{
			//미수련
			if (element.Value.DeathKnightLevel > 0)
				continue;

			//요구 등급보다 낮은 영웅은 패스
			if (element.Value.grade < iSubValue2)
				continue;
			
			var hero = Singleton<ResourceManager>.instance.GetResCreature(element.Value.heroIndex);
			if (hero.GroupID != iItemIndex)
				continue;
			
			++count;
		}
		
		return count;
	}
	
	/// <summary>
	/// Uses the same filter as the group count, but matches UpgradeID instead of GroupID.
	/// </summary>
	int GetSameHeroCountByUpgradeID()
	{
		int count = 0;
		foreach (var element in Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial())
		{
			//미수련[미구매도 같이]
			if (element.Value.DeathKnightLevel > 0)
				continue;

			//요구 등급보다 낮은 영웅은 패스
			if (element.Value.grade < iSubValue2)
				continue;
			
			var hero = Singleton<ResourceManager>.instance.GetResCreature(element.Value.heroIndex);
			if (hero.UpgradeID != iItemIndex)
				continue;
			
			++count;
		}
		return count;
	}
}
