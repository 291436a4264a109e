/*
 * One row of a level-based reward list. SetData shows the required level and the reward icon and
 * count, then SetButtonUI picks one of three states. The row is locked (gray, disabled) when the
 * account level is below the requirement, claimable (brown, enabled) when the level is reached and
 * not yet claimed, and complete (button hidden, mark shown) otherwise. GetReward sends a claim
 * only while claimable, and a successful reply switches the row to complete. level and
 * isGetAvailable carry state from SetButtonUI to GetReward.
 */
using UnityEngine;

public class UIGrowthRewardSlot : MonoBehaviour
{
	#region Cached
	protected UnityEngine.GameObject	mGo;

	[UnityEngine.HideInInspector]
	public UnityEngine.GameObject cachedGameObject
	{
		get { if(mGo == null) mGo = gameObject; return mGo; }
	}
	#endregion

	public UISprite SpBG;
	public UISprite SpMark;
	
	public UISprite SpRewardSlot;
	public UISprite SpReward;
	public UISprite SpRewardCount;

	public UILabel LbRewardCount;
	public UILabel LbLevelNeeded;
	public UILabel LbTakeReward;

	public UISprite SpRewardComplete;
	
	public UIButton ButtonGetReward;

	private bool isGetAvailable;

	private int level;


	private Color ColorTop;
	private Color ColorBottom;

	void Awake()
	{
		// Byte channel values divided by 255 give the 0–1 floats Color expects; this gradient
		// marks the claimable label.
		ColorTop = new Color(0xFF/(float)0xFF,0xF0/(float)0xFF,0xD2/(float)0xFF);
		ColorBottom = new Color(0xDC/(float)0xFF,0xB2/(float)0xFF,0x84/(float)0xFF);
		
		isGetAvailable = false;
	}

	public void SetData(int levelCut,int itemIndex)
	{
		Utility.Game.sharedSB.Length = 0;
		// The localized LevelCount format receives levelCut as its argument; the shared builder is
		// emptied once the text is taken.
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.LevelCount), levelCut);

		LbLevelNeeded.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		ResItem item = Singleton<ResourceManager>.instance.GetResItem(itemIndex);

		SpReward.spriteName = item.IconName;
		LbRewardCount.text = Utility.Game.GetMultiPlyValueFormat(item.iCount);

		SetButtonUI(levelCut);
	}

	void SetButtonUI(int inLevel)
	{
		level = inLevel;

		// Account below the required level: locked state.
		if(Singleton<AccountInfo>.instance.account.Level < level)
		{
			// An earlier SetButtonComplete may have hidden the button, so it is restored and the
			// complete mark hidden.
			if(!ButtonGetReward.cachedGameObject.activeSelf)
			{
				ButtonGetReward.cachedGameObject.SetActive(true);
				SpRewardComplete.cachedGameObject.SetActive(false);
			}

			ButtonGetReward.normalSprite = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.gray);
			if(!LbTakeReward.cachedGameObject.activeSelf)
			{
				LbTakeReward.cachedGameObject.SetActive(true);
			}

			LbTakeReward.gradientTop = Color.white;
			LbTakeReward.gradientBottom = Color.gray;

			// isGetAvailable is cleared as well, so GetReward ignores calls on a locked row.
			ButtonGetReward.enabled = false;
			isGetAvailable = false;
		}
		else
		{
			// The level is reached; DicGrowthAlreadyGet holds the levels already claimed, and an
			// absent key means the row is claimable.
			if(!Singleton<AccountInfo>.instance.package.DicGrowthAlreadyGet.ContainsKey(level))
			{
				if(!ButtonGetReward.cachedGameObject.activeSelf)
				{
					ButtonGetReward.cachedGameObject.SetActive(true);
					SpRewardComplete.cachedGameObject.SetActive(false);
				}

				ButtonGetReward.normalSprite = Utility.Game.GetButtonColorSprite(Utility.Game.eButtonColor.brown);
				if(!LbTakeReward.cachedGameObject.activeSelf)
				{
					LbTakeReward.cachedGameObject.SetActive(true);
				}

				LbTakeReward.gradientTop = ColorTop;
				LbTakeReward.gradientBottom = ColorBottom;

				ButtonGetReward.enabled = true;
				isGetAvailable = true;
			}
			else
			{
				SetButtonComplete();
			}
		}
	}

	void SetButtonComplete()
	{
		// The swap happens only while the button is visible, so repeated calls leave the complete
		// state unchanged.
		if(ButtonGetReward.cachedGameObject.activeSelf)
		{
			ButtonGetReward.cachedGameObject.SetActive(false);
			SpRewardComplete.cachedGameObject.SetActive(true);
		}
		
		LbTakeReward.cachedGameObject.SetActive(false);
		
		ButtonGetReward.enabled = false;
		isGetAvailable = false;
	}

	public void GetReward()
	{
		if(!isGetAvailable)
			return;

		// The reply arrives later in NetGrowthRewardGet; the level sent is the one stored by the
		// last SetButtonUI.
		NetWork_Growth_Package_Reward packet = (NetWork_Growth_Package_Reward)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GROWTH_PACKAGE_REWARD, new NetworkDelegate(NetGrowthRewardGet));
		packet.Send(level);
	}

	private void NetGrowthRewardGet(ErrorCode code)
	{
		// On failure the row keeps its claimable state, and isGetAvailable stays true so another
		// claim can be sent.
		if(code != ErrorCode.Success)
			return;

		SetButtonComplete();
	}
}
