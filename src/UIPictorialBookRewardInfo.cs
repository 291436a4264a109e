using UnityEngine;
using System;

/// <summary>
/// 보상 UI들
/// </summary>
public class UIPictorialBookRewardInfo : MonoBehaviour
{
	protected GameObject mGo;
	/// <summary>Game object cached for faster access. It's actually a lot faster to use 'cachedGameObject' instead of 'gameObject'.</summary>
	[HideInInspector] public new GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	// 보상 : 영웅 아이템 설명
	public UIHeroInfo uiHeroInfo;
	public UILabel LbHeroName;
	public UISprite SpBoxClose;
	public UISprite SpBoxOpen;

	// 보상 : 계급별 보상(계급별 또는 각성별)
	public UILabel LbReward;

	// 보상이 등록되있는 경우 : 모두획득 완료했음을 표시
	public GameObject SpComplete;
	

	private int awaken = 0;			// 필요각성량
	private int groupID = 0;		// 그룹아이디
	private int heroIndex = 0;		// 영웅인덱스
	private bool isDeathKnight = false;		// 데스나이트인지

	public void SetData(int hero_index)
	{
		heroIndex = hero_index;
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(hero_index);
		// Death knights use fixed display values and a group-level reward check rather than
		// awakening levels.
		isDeathKnight = resCreature.Type == ResCreature.eType.DeathKnight;
		
		if(isDeathKnight)
			UpdateDeathKnightData();
		else
			UpdateHeroData();
	}

	/// <summary>
	/// 영웅종족의 값들 UI에 설정
	/// </summary>
	private void UpdateHeroData()
	{
		uiHeroInfo.SetData(heroIndex, 1, 0, HeroInfo.GetHeroBirthGrade(heroIndex), false, false, true);
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		LbHeroName.text = resCreature.Name;

		groupID = resCreature.GroupID;
		awaken = HeroInfo.GetHeroAwake(heroIndex);

		// 보상 공유치 : 별도 변수가 없어서 인덱스맞춰야하니 함수호출한다
		LbReward.text = Singleton<ResourceManager>.instance.GetPictorialRewards(
			HeroInfo.GetHeroBirthGrade(groupID), awaken, false).ToString();

		bool bHasHero = Singleton<AccountInfo>.instance.Pictorial.HasHero(groupID, awaken);	// 영웅가지고 있는지
		bool bCanTakeReward = Singleton<AccountInfo>.instance.Pictorial.CanTakeReward(groupID, awaken);	// 보상이 있는지

		UpdateRewardInfo(bHasHero, bCanTakeReward);
	}

	/// <summary>
	/// 데스나이트 값들 UI에 설정
	/// </summary>
	private void UpdateDeathKnightData()
	{
		// Death knights are always shown with grade 6 and level 1.
		uiHeroInfo.SetData(heroIndex, 1, 1, 6, false, false, true);
		ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		LbHeroName.text = resCreature.Name;

		groupID = resCreature.GroupID;
		// Death knight rewards are not keyed by awakening, so zero is sent.
		awaken = 0;

		LbReward.text = Singleton<ResourceManager>.instance.GetPictorialRewards(HeroInfo.GetHeroBirthGrade(groupID), awaken, true).ToString();

		bool bHasHero = Singleton<AccountInfo>.instance.Pictorial.HasDeathKnight(heroIndex);	// 영웅가지고 있는지
		bool bCanTakeReward = Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(groupID, true);	// 보상이 있는지

		UpdateRewardInfo(bHasHero, bCanTakeReward);
	}

	/// <summary>
	/// 각 함수에서 UI 갱신
	/// </summary>
	private void UpdateRewardInfo(bool hasHero, bool canTakeReward)
	{
		// Unowned heroes are grayed out; the box state shows independently of ownership.
		Color color = hasHero ? Color.white : Color.gray;
		uiHeroInfo.SpGradeSlot.color = color;
		uiHeroInfo.SpUnitIcon.color = color;
		uiHeroInfo.SpGrade.color = color;

		// 보상받기 전이면 열린상자
		SpBoxClose.cachedGameObject.SetActive(!canTakeReward);
		SpBoxOpen.cachedGameObject.SetActive(canTakeReward);

		// 영웅이 있지만 받을 보상이 없는 것이니 받을수있는 도감보상이 없으면 보상획득을 활성화 시킨다
		bool bVisibleComplete = hasHero && !canTakeReward;
		SpComplete.SetActive(bVisibleComplete);
	}

	public void OnSelectedBox()
	{
		int iKindofReward = 0;

		// Only an open box, meaning a claimable reward, can send a request.
		if (!SpBoxOpen.cachedGameObject.activeSelf)
			return;

		if (isDeathKnight)
		{
			// Reward kind 1 marks a death knight claim, 0 an awakening claim.
			iKindofReward = 1;
		}
		else
		{
			// 하위 각성 보상을 모두 받아야 현재 보상을 받을 수 있다
			for (int i = 0; i < awaken; i++)
			{
				if (!Singleton<AccountInfo>.instance.Pictorial.HasHero(groupID, i) ||
					Singleton<AccountInfo>.instance.Pictorial.CanTakeReward(groupID, i))
				{
					Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(
						Localization.Get(LocKeys.PictorialBook_RewardTitle), 
						Localization.Get(LocKeys.PictorialBook_RewardErrorMessage), 0, 4f);
					return;
				}
			}
		}

		NetWork_PictorialBookReward packet = (NetWork_PictorialBookReward)Singleton<NetWorkObject>.instance.GetPacket(
			PacketCode.COMM_PROTOCOL_PICTORIAL_BOOK_REWARD, NetCallbackReward, 0f);
		packet.Send(groupID, awaken, iKindofReward);
	}


	/// <summary>
	/// Failure codes are ignored, leaving the UI unchanged.
	/// </summary>
	private void NetCallbackReward(ErrorCode Code)
	{
		if (Code == ErrorCode.SUCCESS)
		{
			UIPictorialBook pictorialBook = (UIPictorialBook)MainLobbyController.mc.GetUI(eUI.UI_PICTORIAL_BOOK);
			if (pictorialBook != null)
			{
				pictorialBook.Callback_TakeReward(groupID, awaken, isDeathKnight);
				pictorialBook.UpdateHeroInfo(heroIndex);
			}

			// The popup closes once the group has no claimable rewards; otherwise it refreshes.
			bool bClearRewardGroup = !Singleton<AccountInfo>.instance.Pictorial.CanTakeReward_Group(groupID, isDeathKnight);
			if (bClearRewardGroup)
				Popup_PictorialBookReward.instance.CloseWindow(true, true, true);
			else
				Popup_PictorialBookReward.instance.UpdateRewardInfo();
		}
	}
}
