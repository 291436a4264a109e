/*
 * One row of the star-reward list. SetData shows a completed mark for claimed rewards. Otherwise
 * it shows a lock when another reward threshold lies between the player's stars and this one, or
 * else a state label and a claim button that works once enough stars are earned. OnClick_Recv
 * checks inventory space and, for lottery rewards, shows the possible items before passing the
 * star count to ClickDelegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStarRewardItem : MonoBehaviour
{
	private static readonly string LockName = "Atlas01/CommonAtlas/wmap_08";
	private static readonly string CompleteName = "Atlas02/LobbyAtlas/Win_Complete";

	public UILabel LbStarName;
	public RewardIcon uiRewardIcon;
	public UILabel LbState;
	public UIButton BtRecv;
	public UILabel LbRecv;
	public UISprite SpLock;

	private ResStarReward ResReward;

	[HideInInspector] public IntDelegate ClickDelegate;

	#region common

	protected GameObject mGo;

	/// Cached for speed. Do not access directly.
	[HideInInspector] public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	#endregion

	public void SetData(ResStarReward InRes)
	{
		ResReward = InRes;
		LbStarName.text = Utility.Game.AppendForamtString(Localization.Get(LocKeys.StarRewardName), ResReward.iStarCount);

		uiRewardIcon.SetData(ResReward.iRewardIndex, true);

		if (ResReward.bRecvReward)
		{
			if (LbState.cachedGameObject.activeSelf == true)
				LbState.cachedGameObject.SetActive(false);
			if (BtRecv.cachedGameObject.activeSelf == true)
				BtRecv.cachedGameObject.SetActive(false);

			if (SpLock.cachedGameObject.activeSelf == false)
				SpLock.cachedGameObject.SetActive(true);

			SpLock.spriteName = CompleteName;
			SpLock.MakePixelPerfect();
		}
		else
		{
			// Total stars across all stages, compared against each reward threshold below.
			int iMyStarCount = Singleton<AccountInfo>.instance.stage.GetAllStarCount();

			// A reward is locked while some unreached threshold is below its own. Example: with 25
			// stars and thresholds 10, 30 and 50, row 50 is locked by 30. Row 30 shows a disabled
			// button marked in progress, and row 10 can be claimed.
			for (int i = 0; i < Singleton<ResourceManager>.instance.GetStageStarRewardList().Count; i++)
			{
				int iCheckMyStar = Singleton<ResourceManager>.instance.GetStageStarRewardList()[i].iStarCount;

				if (iCheckMyStar <= iMyStarCount)
					continue;

				if (ResReward.iStarCount <= iCheckMyStar)
					continue;

				if (LbState.cachedGameObject.activeSelf == true)
					LbState.cachedGameObject.SetActive(false);
				if (BtRecv.cachedGameObject.activeSelf == true)
					BtRecv.cachedGameObject.SetActive(false);

				if (SpLock.cachedGameObject.activeSelf == false)
					SpLock.cachedGameObject.SetActive(true);

				SpLock.spriteName = LockName;
				SpLock.MakePixelPerfect();
				return;
			}

			if (LbState.cachedGameObject.activeSelf == false)
				LbState.cachedGameObject.SetActive(true);
			if (BtRecv.cachedGameObject.activeSelf == false)
				BtRecv.cachedGameObject.SetActive(true);
			if (SpLock.cachedGameObject.activeSelf == true)
				SpLock.cachedGameObject.SetActive(false);

			// The button's sprite, gradient and label color follow whether enough stars have been
			// earned.
			BtRecv.isEnabled = ResReward.iStarCount <= iMyStarCount;
			BtRecv.normalSprite = Utility.Game.GetButtonColorSprite(BtRecv.isEnabled ? Utility.Game.eButtonColor.Blue : Utility.Game.eButtonColor.OptionOff);
			LbRecv.applyGradient = BtRecv.isEnabled;
			LbRecv.color = BtRecv.isEnabled ? Color.white : Color.gray;

			NetWork_LoadQuest.NetQuestInfo.eQuestState eState = NetWork_LoadQuest.NetQuestInfo.eQuestState.InProgress;

			if (ResReward.iStarCount <= iMyStarCount)
				eState = NetWork_LoadQuest.NetQuestInfo.eQuestState.CompleteProgress;

			// The label is localized by the enum value's name.
			LbState.text = Localization.Get(eState.ToString());
		}
	}

	public void OnClick_Recv()
	{
		if (ClickDelegate == null)
			return;

		if (ResReward == null)
			return;

		// Nothing happens when the inventory check for the reward item fails.
		if (!Singleton<AccountInfo>.instance.CheckInventoryItem(ResReward.iRewardIndex))
			return;

		ResItem ResRwewardItem = Singleton<ResourceManager>.instance.GetResItem(ResReward.iRewardIndex);

		if (ResRwewardItem.Type == ResItem.eType.Lottery)
		{
			// With lottery data, the popup lists the possible items and confirms through
			// CallbackClickDelegate. Without it, the claim goes ahead as if confirmed.
			List<int> item_index_list = Singleton<ResourceManager>.instance.GetLotteryItemIndexData(ResRwewardItem.RefIndex);
			if (item_index_list != null)
			{
				Popup_DestinyRandomBox.instance.OpenUI(item_index_list.ToArray(), ResRwewardItem.Name, CallbackClickDelegate);
				return;
			}
			else
			{
				CallbackClickDelegate(true);
				return;
			}
		}

		ClickDelegate(ResReward.iStarCount);

	}

	/// <summary>
	/// Passes the claim on only when the popup reports true.
	/// </summary>
	public void CallbackClickDelegate(bool b)
	{
		if (b)
			ClickDelegate(ResReward.iStarCount);
	}
}
