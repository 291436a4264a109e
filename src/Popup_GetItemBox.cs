/*
 * Presents a treasure box model that spawns, idles and opens before the popup closes itself.
 * OpenUI picks the premium or normal model, builds it under TrAttachBox, wires animation events,
 * plays Spawn followed by Idle, and starts a 2.5 second auto-open. Update runs only after OpenUI
 * enables it; once animation event 2 marks the box as spawned, Fire1 opens it early. OpenBox plays
 * Attack, cancels the pending timer and closes after the clip ends.
 */
using UnityEngine;
using System.Collections;
using Utility;

public class Popup_GetItemBox : SingletonUiInterface
{
	protected static Popup_GetItemBox s_Instance = null;

	public Transform TrAttachBox;
	private Animation BoxAni;
	private GameObject GoOpenEffect;
	private SimpleAniEventListener AniEventListener;

	/// <summary>
	/// Resource paths of the mesh and material pairs for the premium and normal boxes.
	/// </summary>
	static readonly string strNormalMesh = "ETC_Ani/Treasure_Box_Mesh";
	static readonly string strNormalMtrl = "ETC_Ani/Treasure_Box_Mtrl";
	static readonly string strPremiumMesh = "ETC_Ani/Treasure_Box_Pre_Mesh";
	static readonly string strPremiumMtrl = "ETC_Ani/Treasure_Box_Pre_Mtrl";

	/// <summary>
	/// Child path of the effect object inside the box model.
	/// </summary>
	static readonly string OpenEffect = "Dummy001/FX_Attack";
	static readonly string strSpawnAni = "Spawn";

	public static Popup_GetItemBox instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = UnityEngine.Object.FindObjectOfType(typeof(Popup_GetItemBox)) as Popup_GetItemBox;
			}
			if (s_Instance == null)
			{
				GameObject go = UnityEngine.Object.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIBattle, typeof(Popup_GetItemBox).Name, ResourceManager.StringKeys.ext, false));
				s_Instance = go.GetComponent(typeof(Popup_GetItemBox)) as Popup_GetItemBox;

				s_Instance.Init();
			}
			return s_Instance;
		}
	}

	void OnDestroy()
	{
		s_Instance = null;
	}

	protected virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = cachedGameObject.GetComponent<Popup_GetItemBox>();
		}
		else if (s_Instance != this)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
	}

	/// <summary>
	/// The component starts disabled so Update ignores input until OpenUI.
	/// </summary>
	public override void Init()
	{
		base.Init();
		enabled = false;
	}

	/// <summary>
	/// Calls with bConfirm false are ignored; the box's own close passes true.
	/// </summary>
	public override void CloseWindow( bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false )
	{
		if (bConfirm == false)
			return;

		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}

	/// <summary>
	/// Treasure mode is always premium; otherwise each type has a threshold, such as hero birth
	/// grade 3 or equipment grade 4. Unknown items and unlisted types get the normal box.
	/// </summary>
	bool bIsPremiumBox( int iItemIndex )
	{
		if (SceneController.Mode == eBattleMode.TREASURE)
			return true;

		ResItem itemdata = Singleton<ResourceManager>.instance.GetResItem(iItemIndex);
		if (itemdata == null)
			return false;

		switch (itemdata.Type)
		{
			case ResItem.eType.Hero: return HeroInfo.GetHeroBirthGrade(itemdata.RefIndex) >= 3;
			case ResItem.eType.Item: return EquipmentInfo.GetItemGrade(itemdata.RefIndex) >= 4;
			case ResItem.eType.SpellsBook: return itemdata.ItemCategory == 12;
			case ResItem.eType.AwakenStone: return itemdata.iCount >= 3;
			case ResItem.eType.Soulstone: return itemdata.iCount >= 3;
			case ResItem.eType.Spell: return EquipmentInfo.GetItemGrade(itemdata.RefIndex) >= 4;
			case ResItem.eType.ARCANUM: return true;
		}

		return false;
	}

	/// <summary>
	/// Loads the model, puts the material on the first skinned renderer, reassigns shaders and
	/// attaches it locally, then caches the animation, effect and listener used by OpenUI and
	/// OpenBox.
	/// </summary>
	void CreateBoxObject( bool bPremium )
	{
		string strMesh = bPremium ? strPremiumMesh : strNormalMesh;
		string strMtrl = bPremium ? strPremiumMtrl : strNormalMtrl;

		GameObject goModel = null;
		Material mtrlModel = null;
		Singleton<ResourceManager>.instance.Create3DModel(strMesh, strMtrl, out goModel, out mtrlModel);

		Renderer renderModel = goModel.GetComponentInChildren<SkinnedMeshRenderer>();
		renderModel.material = mtrlModel;

		LoadingController.ReassignShaders(goModel);
		goModel.transform.SetParent(TrAttachBox, false);

		BoxAni = goModel.GetComponent<Animation>();
		GoOpenEffect = goModel.transform.FindChild(OpenEffect).gameObject;
		AniEventListener = goModel.GetComponent<SimpleAniEventListener>();
	}

	/// <summary>
	/// 박스열기
	/// </summary>
	public void OpenUI( int iItemIndex, ResultDelegate resultDele = null )
	{
		CreateBoxObject(bIsPremiumBox(iItemIndex));
		// The effect stays hidden until animation event 0.
		GoOpenEffect.SetActive(false);
		AniEventListener.EventDelegate = OnAnimationEvent;
		BoxAni.Play(strSpawnAni);
		BoxAni.PlayQueued("Idle");

		enabled = true;
		OpenWindow(resultDele);

		// Opens the box after 2.5 seconds even without input.
		StartCoroutine(AutoOpen());
	}

	IEnumerator AutoOpen()
	{
		yield return new WaitForSeconds(2.5f);
		OpenBox();
	}

	/// <summary>
	/// Input is ignored until event 2 has set isSpawnedBox.
	/// </summary>
	void Update()
	{
		if (isSpawnedBox == false)
			return;

		if (Input.GetButtonDown(PlayerController.strFire1) == false)
			return;

		OpenBox();
	}
	bool isSpawnedBox = false;

	void OpenBox()
	{
		// Disabling stops Update so another press cannot replay Attack, and StopAllCoroutines
		// drops a pending AutoOpen, so OpenBox's effect happens once.
		enabled = false;

		Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_combat_result_box_open, eSoundType.SoundsUI);

		BoxAni.Play("Attack");
		AnimationState state = BoxAni["Attack"];

		// The close waits for the full length of the Attack clip.
		StopAllCoroutines();
		StartCoroutine(WaitBoxOpen(state.length));
	}

	IEnumerator WaitBoxOpen( float fLength )
	{
		yield return new WaitForSeconds(fLength);
		CloseWindow(true, true);
	}

	/// <summary>
	/// The event's intParameter picks the action: 0 shows the effect, 1 plays the box sound, and 2
	/// marks the box as spawned and plays the spawn sound.
	/// </summary>
	void OnAnimationEvent( AnimationEvent Event )
	{
		switch (Event.intParameter)
		{
			case 0:
				GoOpenEffect.SetActive(true);
				break;
			case 1:
				Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_combat_result_box, eSoundType.SoundsUI);
				break;
			case 2:
				isSpawnedBox = true;
				Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_combat_result_box_spawn, eSoundType.SoundsUI);
				break;
		}
	}
}
