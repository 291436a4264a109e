/*
 * Lets the player buy more hero or item inventory slots with gold or crystal. OpenUI and
 * OpenUI_Item fill the same labels from the account's current counts and the expansion table,
 * reset the choice to gold and open the window. The buttons then report the choice through the
 * stored delegate and close. The static instance property finds or instantiates the prefab, and
 * Awake and OnDestroy keep that handle on one live component.
 */
using UnityEngine;

public class Popup_HeroInvenExpand : SingletonUiInterface
{
	//싱글톤 핸들
	protected static Popup_HeroInvenExpand s_Instance = null;
	public static Popup_HeroInvenExpand instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_HeroInvenExpand)) as Popup_HeroInvenExpand;
			}

			if (s_Instance == null)
			{
				// 프리팹의 메모리 올리기
				GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroMng, typeof(Popup_HeroInvenExpand).Name);
				// prefab을 통해 생성한 Instance 정보는 prefabInstance에 존재하게 된다.                
				GameObject prefabInstance = (GameObject)Instantiate(prefab);
				s_Instance = prefabInstance.GetComponent(typeof(Popup_HeroInvenExpand)) as Popup_HeroInvenExpand; //인스턴스 화 된 prefabInstance에서 스크립트를 template 에 할당
				s_Instance.Init();
			}

			return s_Instance;
		}
	}

	public void OnDestroy()
	{
		s_Instance = null;
	}

	protected virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_HeroInvenExpand>();
		}
		else if (s_Instance != this)
		{
			Destroy(this);
		}
	}

	public UILabel LbDesc;
	public UILabel LbSlotName_Gold;
	public UILabel LbPrice_Gold;
	public UILabel LbSlotName_Crystal;
	public UILabel LbPrice_Crystal;

	public UISprite SpGold;
	public UISprite SpCrystal;
	public UISprite SpSelectLine;

	IntDelegate BuyDelegate;
	eConsumeType eConsume;


	public override void Init()
	{
		base.Init();
	}

	public void OpenUI(IntDelegate BuyDele)
	{
		Utility.Game.sharedSB.Length = 0;
		// Shows the current hero count against the account's maximum.
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_DoExpandHeroInventory), Singleton<AccountInfo>.instance.Heroes.Count, Singleton<AccountInfo>.instance.account.MaxHeroNum);
		LbDesc.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		// Hero expansion uses a single fixed slot count, while item expansion reads its slot count
		// per step.
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SlotExpandCount), Singleton<ResourceManager>.instance.GetHeroInvenExpand().iExpandSlotCount);
		LbSlotName_Gold.text = Utility.Game.sharedSB.ToString();
		LbSlotName_Crystal.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;

		int iExpandCount = Singleton<AccountInfo>.instance.account.HeroExpandCount;
		// Prices are indexed by how many expansions the account has already made: after 2
		// expansions, index 2 gives the third step's price.
		LbPrice_Gold.text = Utility.Game.GetMoneyFormatString(Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpand_Gold[iExpandCount]);
		LbPrice_Crystal.text = Utility.Game.GetMoneyFormatString(Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpand_Crystal[iExpandCount]);

		BuyDelegate = BuyDele;
		// Gold is selected by default each time the popup opens.
		OnClick_Gold();
		OpenWindow(null);
	}
	
	public void OpenUI_Item(IntDelegate BuyDele)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_DoExpandItemInventory), Singleton<AccountInfo>.instance.Items.Count, Singleton<AccountInfo>.instance.account.MaxItemNum);
		LbDesc.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		
		int iExpandCount = Singleton<AccountInfo>.instance.account.ItemExpandCount;
		Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.SlotExpandCount), Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpandItem_SlotCount[iExpandCount]);
		LbSlotName_Gold.text = Utility.Game.sharedSB.ToString();
		LbSlotName_Crystal.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		
		LbPrice_Gold.text = Utility.Game.GetMoneyFormatString(Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpandItem_Gold[iExpandCount]);
		LbPrice_Crystal.text = Utility.Game.GetMoneyFormatString(Singleton<ResourceManager>.instance.GetHeroInvenExpand().iSlotExpandItem_Crystal[iExpandCount]);
		
		BuyDelegate = BuyDele;
		OnClick_Gold();
		OpenWindow(null);
	}

	public void OnClick_Gold()
	{
		eConsume = eConsumeType.Gold;
		UpdateSelectLine();
	}

	public void OnClick_Crystal()
	{
		eConsume = eConsumeType.Crystal;
		UpdateSelectLine();
	}

	void UpdateSelectLine()
	{
		Transform trParent = SpGold.cachedTransform;
		if (eConsume == eConsumeType.Crystal)
			trParent = SpCrystal.cachedTransform;

		// Moves the highlight under the chosen currency sprite; false keeps its local offset, so
		// it sits in the same place on either button.
		SpSelectLine.cachedTransform.SetParent(trParent, false);
	}	

	public void OnClick_Buy()
	{
		if (BuyDelegate != null)
			BuyDelegate((int)eConsume);

		CloseWindow();
	}

	public void OnClick_Cancel()
	{
		if (BuyDelegate != null)
			BuyDelegate(0);
		
		CloseWindow();
	}
}
