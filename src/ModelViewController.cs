using UnityEngine;
using System.Collections;

/// <summary>
/// Shows 3D models over the menus through its own camera: the hero of a screen, summon results,
/// NPCs and the draggable raid boss, in front of a background chosen per screen.
/// </summary>
public class ModelViewController : Singleton_AssetUI<ModelViewController>
{
	public enum eBGKind { None, HeroMngNew, HeroGrowup_Evolution, HeroGrowup_Awake, PartyMng, Summon, TreasureShop, Laboratory, DeathKnight, Constellation }

	public Camera modelCamera;
	/// <summary>Where the viewed model stands.</summary>
	public Transform ModelPos;
	public UISprite SpBG;

	public eBGKind CurBG { get; private set; }
	/// <summary>The hero index of the shown model, 0 when none.</summary>
	public int CurModelIndex { get; private set; }
	public bool IsMovingSpring { get; private set; }

	GameObject curModel = null;
	/// <summary>The mesh pool path curModel came from: it goes back to the pool, not destroyed, so the pool never hands out a destroyed model.</summary>
	string curMeshPath = null;
	GameObject dragModel = null;
	GameObject summonEffect = null;

	public void SetBG(eBGKind kind)
	{
		CurBG = kind;
		if (!cachedGameObject.activeSelf)
			OpenWindow(null);
		SpBG.spriteName = kind.ToString();
		SpBG.cachedGameObject.SetActive(true);
	}

	public void CloseBackground()
	{
		CurBG = eBGKind.None;
		SpBG.cachedGameObject.SetActive(false);
	}

	public void CloseModelView()
	{
		ClearModel();
		CloseDragModel();
		CloseBackground();
	}

	/// <summary>
	/// With no model and no background left at the end of a frame the view closes, once (a screen may close only its background,
	/// or close it and set another), and its camera unless a summon effect plays through it. Kept (bLive): the next screen shows its models at once.
	/// </summary>
	void LateUpdate()
	{
		if (curModel != null || dragModel != null || CurBG != eBGKind.None)
		{
			return;
		}
		DetachCamera();
		modelCamera.gameObject.SetActive(summonEffect != null && summonEffect.activeSelf);
		CloseWindow(false, false, true);
	}

	/// <summary>Not a popup: the back key leaves the screen that shows it.</summary>
	public override void OnEnable()
	{
	}

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		DetachCamera();
		modelCamera.gameObject.SetActive(true);
	}

	/// <summary>The model camera stands beside the window: the summon effect plays through it while the window is closed.</summary>
	void DetachCamera()
	{
		if (modelCamera.transform.parent == cachedTransform)
			modelCamera.transform.SetParent(cachedTransform.parent, false);
	}

	void ClearModel()
	{
		if (curModel != null && curMeshPath != null)
			MeshPool.instance.ReturnMesh(curMeshPath, curModel);
		else if (curModel != null)
			Destroy(curModel);
		curModel = null;
		curMeshPath = null;
		CurModelIndex = 0;
	}

	GameObject Place(GameObject go, Transform parent, Vector3 pos)
	{
		Transform tr = go.transform;
		tr.parent = parent != null ? parent : ModelPos;
		tr.localPosition = pos;
		tr.localRotation = Quaternion.identity;
		tr.localScale = Vector3.one;
		NGUITools.SetLayer(go, cachedGameObject.layer);
		return go;
	}

	GameObject MakeHero(int heroIndex)
	{
		ResCreature rc = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		if (rc == null)
			return null;
		GameObject model;
		Material mtrl;
		Singleton<ResourceManager>.instance.Create3DModel(rc, out model, out mtrl, true);
		curMeshPath = rc.ResMeshPath;
		if (model != null)
			LoadingController.ReassignShaders(model);
		return model;
	}

	GameObject AttachHero(int heroIndex, Transform parent, bool bShow, string anim)
	{
		if (!cachedGameObject.activeSelf)
			OpenWindow(null);
		ClearModel();
		curModel = MakeHero(heroIndex);
		if (curModel == null)
			return null;
		CurModelIndex = heroIndex;
		Place(curModel, parent, Vector3.zero);
		curModel.SetActive(bShow);
		ForcePlayAnimation(anim);
		return curModel;
	}

	public void AttachModel_HeroMng(int heroIndex) { AttachHero(heroIndex, null, true, "LobbyIdle"); }
	public void AttachModel_HeroMngGrowup(int heroIndex, Transform parent = null, bool bShow = true) { AttachHero(heroIndex, parent, bShow, "LobbyIdle"); }
	public void AttachModel_PartyMng(int heroIndex) { AttachHero(heroIndex, null, true, "LobbyIdle"); }
	public void AttachModel_DeathKnight(int heroIndex) { AttachHero(heroIndex, null, true, "LobbyIdle"); }
	public void AttachModel_LaboratoryResearch(int heroIndex) { AttachHero(heroIndex, null, true, "Idle"); }
	public void AttachModel_SummonCharacter(int heroIndex, Transform pos) { AttachHero(heroIndex, pos, true, "Spawn"); }

	/// <summary>Moves the summon effect in front of the model camera.</summary>
	public void AttachModel_SummonEffect(GameObject effect, Vector3 pos)
	{
		if (!cachedGameObject.activeSelf)
			OpenWindow(null);
		summonEffect = effect;
		Place(effect, modelCamera.transform, pos);
	}

	public void AttachFX_DeathKnight(Transform fx, Vector3 pos)
	{
		if (fx != null)
			Place(fx.gameObject, ModelPos, pos);
	}

	NpcController AttachNPC(string mesh, string mtrl)
	{
		if (!cachedGameObject.activeSelf)
			OpenWindow(null);
		ClearModel();
		Material mat;
		Singleton<ResourceManager>.instance.Create3DModel(mesh, mtrl, out curModel, out mat, true);
		curMeshPath = mesh;
		if (curModel == null)
			return null;
		LoadingController.ReassignShaders(curModel);
		Place(curModel, null, Vector3.zero);
		NpcController npc = curModel.GetComponent<NpcController>();
		if (npc == null)
			npc = curModel.AddComponent<NpcController>();
		return npc;
	}

	public NpcController AttachModel_SummonNPC(string mesh, string mtrl) { return AttachNPC(mesh, mtrl); }
	public NpcController AttachModel_TreasureShopNPC(string mesh, string mtrl) { return AttachNPC(mesh, mtrl); }

	public void ForcePlayAnimation(string name)
	{
		if (curModel == null)
			return;
		Animation anim = curModel.GetComponentInChildren<Animation>();
		if (anim != null && anim.GetClip(name) != null)
			anim.Play(name);
	}

	#region Draggable boss (guild raid)
	Camera dragCamera;
	Transform dragTL, dragBR;

	/// <summary>Shows a boss between two screen points of the UI camera.</summary>
	public void Attach_DragModel(int monsterIndex, Camera uiCamera, Transform viewportTL, Transform viewportBR)
	{
		dragCamera = uiCamera;
		dragTL = viewportTL;
		dragBR = viewportBR;
		CloseDragModel();
		if (!cachedGameObject.activeSelf)
			OpenWindow(null);
		dragModel = MakeHero(monsterIndex);
		if (dragModel != null)
			Place(dragModel, null, Vector3.zero);
	}

	public void CloseDragModel()
	{
		if (dragModel != null)
			Destroy(dragModel);
		dragModel = null;
		IsMovingSpring = false;
	}

	public void DragModel_MoveNext(int monsterIndex, EmptyDelegate finished) { StartCoroutine(MoveDragModel(monsterIndex, 1f, finished)); }
	public void DragModel_MovePrev(int monsterIndex, EmptyDelegate finished) { StartCoroutine(MoveDragModel(monsterIndex, -1f, finished)); }

	/// <summary>Slides the shown boss out to one side and the next one in from the other.</summary>
	IEnumerator MoveDragModel(int monsterIndex, float dir, EmptyDelegate finished)
	{
		IsMovingSpring = true;
		const float fTime = 0.3f, fDist = 600f;
		GameObject old = dragModel;
		dragModel = MakeHero(monsterIndex);
		if (dragModel != null)
			Place(dragModel, null, new Vector3(fDist * dir, 0f, 0f));
		for (float t = 0f; t < fTime; t += RealTime.deltaTime)
		{
			float x = Mathf.Lerp(0f, -fDist * dir, t / fTime);
			if (old != null) old.transform.localPosition = new Vector3(x, 0f, 0f);
			if (dragModel != null) dragModel.transform.localPosition = new Vector3(x + fDist * dir, 0f, 0f);
			yield return null;
		}
		if (old != null)
			Destroy(old);
		if (dragModel != null)
			dragModel.transform.localPosition = Vector3.zero;
		IsMovingSpring = false;
		if (finished != null)
			finished();
	}
	#endregion
}
