/*
 * A singleton popup that announces an account level-up with key, gold and crystal rewards and an
 * optional account-score reward. SetData raises the static bLevelUp flag and CloseWindow lowers
 * it, so other code can see whether a level-up is being shown. The instance is reused from the
 * scene, or built from the UIBattle bundle and hidden until opened.
 */
using UnityEngine;

public class Popup_AccountLevelUp : SingletonUiInterface
{
	public static bool bLevelUp;

	public UILabel LbLevel;

	public UILabel LbIncKey;

	public UILabel LbIncGold;

	public UILabel LbIncCrystal;

	public UILabel LbIncAccountScore;

	public UIGrid Grid;

	public GameObject GoAccountScore;

	protected static Popup_AccountLevelUp s_Instance = null;

	/// <summary>
	/// The lookup order is the cached reference, then any loaded instance in the scene, then a new
	/// one from the prefab. Only a freshly instantiated one gets Init, which deactivates it until
	/// OpenWindow.
	/// </summary>
	public static Popup_AccountLevelUp instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = (Object.FindObjectOfType(typeof(Popup_AccountLevelUp)) as Popup_AccountLevelUp);
			}
			if (s_Instance == null)
			{
				GameObject gameObject = Object.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(Popup_AccountLevelUp).Name));
				s_Instance = (gameObject.GetComponent(typeof(Popup_AccountLevelUp)) as Popup_AccountLevelUp);
				s_Instance.Init();
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// Clearing the static reference lets the next access find or create a live instance instead of
	/// returning a destroyed one.
	/// </summary>
	public void OnDestroy()
	{
		s_Instance = null;
	}

	/// <summary>
	/// A duplicate removes only its own component, not its GameObject.
	/// </summary>
	protected virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_AccountLevelUp>();
		}
		else if (s_Instance != this)
		{
			Object.Destroy(this);
		}
	}

	public override void Init()
	{
		base.Init();
		cachedGameObject.SetActive(value: false);
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_looby_result_complete, eSoundType.SoundsUI);
	}

	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
		bLevelUp = false;
	}

	public void SetData(int iLevel, int iKey, int iGold, int iCrystal, int accountScore)
	{
		bLevelUp = true;
		LbLevel.text = iLevel.ToString();
		LbIncKey.text = Utility.Game.GetMoneyFormatString(iKey);
		LbIncGold.text = Utility.Game.GetMoneyFormatString(iGold);
		LbIncCrystal.text = Utility.Game.GetMoneyFormatString(iCrystal);
		// The account-score row is shown only for positive values; zero or a negative value hides
		// it.
		if (accountScore > 0)
		{
			GoAccountScore.SetActive(value: true);
			LbIncAccountScore.text = Utility.Game.GetMoneyFormatString(accountScore);
		}
		else
		{
			GoAccountScore.SetActive(value: false);
		}
		// Toggling the score row changes how many children are active, so the grid is asked to lay
		// them out again.
		Grid.repositionNow = true;
	}
}
