/*
 * Fills one hero dungeon row. SetData stores the entry, sets up the hero portrait, name, event
 * mark, lock or start button and key cost, then draws the soul stone gauge. The start button opens
 * the party screen for the entry's map, and the lock explains which map opens it.
 */
using UnityEngine;

// 영웅 던전 ui item

public class UIHeroDGItem : MonoBehaviour
{
	Transform	mTrans;
	[HideInInspector] public new Transform cachedTransform { get { if (mTrans == null) mTrans = base.transform; return mTrans; } }
	protected GameObject	mGo;
	[HideInInspector] public new GameObject cachedGameObject { get { if (mGo == null) mGo = base.gameObject; return mGo; } }

	public UIHeroInfo uiHeroInfo;

	public UILabel		LbName;			// 이름

	public UISprite		SpEvent;		// 이벤트

	public GlobalBuffMark	Buff_NeedKey;
	public UIButton		BtStart;		// 입장

	public UISprite		SpLock;			// 잠김(광고)

	public UISprite		SpGage;			// 진행 바
	public UILabel		LbCount;		// 카운트

	ResHeroDungeon HeroInfo;

	int maxAmount;

	void Awake()
	{
		// The gauge's designed width is kept as its full length, because SetFillAmount overwrites
		// the width itself.
		maxAmount = SpGage.width;
		uiHeroInfo.OnSelectedHeroIndex = OnClick_HeroInfo;
	}

	public void SetData(ResHeroDungeon Info)
	{
		HeroInfo = Info;
		uiHeroInfo.SetData(HeroInfo.HeroIndex, 1, 0, 0, false, false, true);

		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(HeroInfo.HeroIndex);
		if (resCreature == null)
			return;

		LbName.text = resCreature.Name;

		// The event mark shows for OpenType 2 unless the shop all-open buff is held.
		bool bEvent = Info.OpenType == 2 &&
			Singleton<AccountInfo>.instance.GlobalBuff.IsAlreadyHave(ResGlobalBuff.eType.shop, ResGlobalBuff.eClass.ConstellationDungeon_AllOpen) == false;

		if (SpEvent.cachedGameObject.activeSelf != bEvent) SpEvent.cachedGameObject.SetActive(bEvent);

		// Lock and start button are shown opposite each other, following bEnter.
		if (SpLock.cachedGameObject.activeSelf == HeroInfo.bEnter) SpLock.cachedGameObject.SetActive(!HeroInfo.bEnter);
		if (BtStart.cachedGameObject.activeSelf != HeroInfo.bEnter) BtStart.cachedGameObject.SetActive(HeroInfo.bEnter);
		
		ResMap resMapInfo = Singleton<ResourceManager>.instance.GetResMap(HeroInfo.mapIndex);

		Buff_NeedKey.SetOriginalValue(ResGlobalBuff.eClass.Heroticket_Dec, resMapInfo.AdmissionKey);

		SetFillAmount();
	}

	public void OnClick_Start()
	{
		ResMap resMapInfo = Singleton<ResourceManager>.instance.GetResMap(HeroInfo.mapIndex);

		if (resMapInfo != null)
		{			
			MainLobbyController.mc.OpenBattlePartyMng(resMapInfo, eBattleMode.STAR_HERO_DUNGEON);
		}
	}
	
	void OnClick_HeroInfo(int iHeroIndex)
	{
		Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(iHeroIndex, 1, 0);
	}

	void SetFillAmount()
	{			
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(HeroInfo.HeroIndex);
		SpGage.spriteName = UIStatisticsConstellGraphItem.GetSprName_Constellation(resCreature.Constellation);

		int iMyHave = Singleton<AccountInfo>.instance.GetSoulStoneCount(resCreature.GroupID);
		ResSoulStone resStone = Singleton<ResourceManager>.instance.GetResSoulStone(resCreature.Grade);

		LbCount.text = Utility.Game.GetCountFormat(iMyHave, resStone.NeedSoulStone, false);

		// Width follows owned over needed, capped at 1: 30 of 80 stones with a full width of 200
		// gives 0.375, so 75.
		float fAmount = Mathf.Min((float)iMyHave / resStone.NeedSoulStone, 1.0f);
		SpGage.width = (int)(fAmount * maxAmount);
	}

	public void OnClick_Lock()
	{
		// Entries with no opening map index (0 or less) show nothing.
		if (HeroInfo.OpenMapIndex <= 0)
		{
			return;
		}

		ResMap resMapInfo = Singleton<ResourceManager>.instance.GetResMap(HeroInfo.OpenMapIndex);
		if (resMapInfo == null)
		{
			return;
		}

		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty
			, Utility.Game.AppendForamtString(Localization.Get(LocKeys.Msg_CantEnterHeroDungeon), resMapInfo.Name));
	}
}
