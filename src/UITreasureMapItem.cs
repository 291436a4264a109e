/*
 * Drives one stage node on the treasure-dungeon world map. InitUI places the node by race, then
 * SetData resets it, picks the hell table or the per-race table, and sets box sprite, scale and
 * tint. It compares the stage index with the account's treasureStage progress for this race and
 * may parent a shared model (pig or boss) handed in by UITreasure_WorldMap. The model and its
 * Animation are only referenced here; ClearModelData drops both references. OnClick opens the
 * normal or hell popup with the stored race and stage index, and EndMovePage re-homes the model
 * after a page slide.
 */
using UnityEngine;
using System.Collections;

public class UITreasureMapItem : MonoBehaviour
{
    /// <summary>
    /// Lazily cached so repeated access skips the gameObject property lookup.
    /// </summary>
    protected GameObject mGo;
    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

    protected Transform mTrans;
    [HideInInspector]
    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null) mTrans = transform;
            return mTrans;
        }
    }

    /// <summary>
    /// Selects the RacePos slot and also indexes treasureMaps and treasureStage, so in hell mode
    /// progress is read at whatever slot the world map passed in.
    /// </summary>
    private int RaceIndex;
    public UISprite SpBG;					// 스테이지 배경
    public UISprite SpRaceBottom;			// 헬 스테이지 종족 배경
    public UISprite SpBoxBody;
    public UISprite SpHighBoxCover;
    public UISprite SpDeadBoss;
    public ButtonRace BtRace;
    public UILabel LbMapName;				// 스테이지 이름
    public GameObject GoHellObj;			// 헬 모드 전용 오브젝트
    public GameObject FX_NowStageHellMode;	// 헬 스테이지 현재 스테이지 이펙트
    
    public Vector3[] RacePos;				// 종족별 포지션

    private GameObject PigModel;
    private Animation PigAnim;

    // 일반 상자, 특별 상자
    private static readonly string HighBoxBody = "uo_sea_box_b02";
    private static readonly string NormalBoxBody = "ui_sea_box_01";
    // 보스 처치 아이콘
    private static readonly string DeadBoss = "icon_bossdeath";
    // 하단 종족 배경 이미지
    private static readonly string Bottom = "ui_sea_block_";
    private static readonly string NormalBottom = "01";

    private bool isHellMode;
    /// <summary>
    /// Stays -1 until SetData runs; PlayPigAnimation and EndMovePage compare it with treasureStage.
    /// </summary>
    private int CurrentDataIndex = -1;

    private Vector3 bigScale = new Vector3(1.5f, 1.5f, 1.5f);
    private Vector3 boxScale = new Vector3(1.25f, 1.25f, 1.25f);

    public const int HighRewardCount = 3;	// 특별 보상 개수
    public const int BossCount = 5;			// 보스전

    public void InitUI(int InRaceIndex)
    {
        RaceIndex = InRaceIndex;
        // An index past the array falls back to slot 0; e.g. 4 positions and index 5 places the
        // node at RacePos[0].
        cachedTransform.localPosition = RacePos[RaceIndex >= RacePos.Length ? 0 : RaceIndex];
    }

    public void ClearModelData()
    {
        // Only forgets the references; the model object itself is left active and parented
        // wherever it is.
        PigModel = null;
        PigAnim = null;
    }

    private void ResetData()
    {
        // The world map reuses the same nodes on every page, so each SetData first restores
        // visibility and state that a previous stage may have changed.
        SpBG.cachedGameObject.SetActive(true);
        SpBoxBody.cachedGameObject.SetActive(true);
        SpHighBoxCover.cachedGameObject.SetActive(true);
        LbMapName.cachedGameObject.SetActive(true);

        // Stops the wobble that the hell current-stage branch may have started on this box.
        TweenRotation TweenRot = SpBoxBody.GetComponent<TweenRotation>();
        if (TweenRot != null)
        {
            TweenRot.from = TweenRot.to = Vector2.zero;
            TweenRot.enabled = false;
        }
        if (GoHellObj != null)
            GoHellObj.SetActive(true);
        if (FX_NowStageHellMode != null)
            FX_NowStageHellMode.gameObject.SetActive(false);
        if (SpDeadBoss != null)
            SpDeadBoss.cachedGameObject.SetActive(false);
    }

    // 스케일은 찾기가 귀찮아서 SetData안에서 하지 않고 따로 함수 만듬.
    private void SetScale(bool b)
    {
        // True in hell mode: the background grows to 1.5 and the box and cover to 1.25, and the
        // box is moved to x = 0. The false branch restores scales only, not the box's X.
        if (b)
        {
            SpBG.transform.localScale = bigScale;
            SpBoxBody.transform.localScale = boxScale;
            SpHighBoxCover.transform.localScale = boxScale;
            SpBoxBody.transform.localPosition = new Vector3(0f, SpBoxBody.transform.localPosition.y, SpBoxBody.transform.localPosition.z);
        }
        else
        {
            SpBG.transform.localScale = Vector3.one;
            SpBoxBody.transform.localScale = Vector3.one;
            SpHighBoxCover.transform.localScale = Vector3.one;
        }
    }

    public void SetData(int index, GameObject InPigModel, Animation InPigAnim, bool InisHellMode)
    {
        ResetData();

        PigModel = InPigModel;
        PigAnim = InPigAnim;
        isHellMode = InisHellMode;

        // Cancels any pending pig animation left over from the stage this node showed before.
        StopAllCoroutines();

        ResTreasureMap TMaps;
        if (isHellMode)
        {
            TMaps = Singleton<ResourceManager>.instance.treasureMapsHell;

            if (GoHellObj != null)
            {
                BtRace.SetData(TMaps.Datas[index].Race, 0);

                // sharedSB is a shared builder, so it is emptied before and after use; the sprite
                // name is the Bottom prefix followed by the stage's race value.
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.Append(UITreasureMapItem.Bottom);
                Utility.Game.sharedSB.Append(TMaps.Datas[index].Race);
                SpRaceBottom.spriteName = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;

                GoHellObj.SetActive(true);
            }
        }
        else
        {
            TMaps = Singleton<ResourceManager>.instance.treasureMaps[RaceIndex];
            if (GoHellObj != null)
            {
                GoHellObj.SetActive(false);
            }
        }

        SetScale(isHellMode);

        CurrentDataIndex = index;

        LbMapName.text = TMaps.Datas[index].Name;

        // In normal mode every third stage gets the special box; index 2 gives (2+1) % 3 == 0, as
        // do 5 and 8.
        if(!isHellMode && (index+1) % UITreasureMapItem.HighRewardCount == 0)
        {
            SpHighBoxCover.cachedGameObject.SetActive(true);
            SpBoxBody.spriteName = UITreasureMapItem.HighBoxBody;
        }
        else
        {
            // In hell mode every fifth stage is a boss (index 4, 9, ...); an unreached boss shows
            // no box. A reached boss keeps whatever sprite the node already had.
            if(isHellMode && (index+1) % UITreasureMapItem.BossCount == 0)
            {
                if (index >= Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex])
                {
                    // 아직 도달하지 못한 점선 상태
                    SpBoxBody.cachedGameObject.SetActive(false);
                    SpHighBoxCover.cachedGameObject.SetActive(false);
                }
            }
            else
            {
                SpHighBoxCover.cachedGameObject.SetActive(false);
                SpBoxBody.spriteName = UITreasureMapItem.NormalBoxBody;
            }
        }

        // Resizes the sprite to the base size of the sprite just chosen.
        SpBoxBody.AdjustBaseSize();
        
        // 진행중인 상태
        if (index == Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex])
        {
            // Re-enabled because the unreached-boss branch above hides it when index equals the
            // progress value.
            SpBoxBody.cachedGameObject.SetActive(true);
            SpHighBoxCover.color = Color.white;
            SpBoxBody.color = Color.white;
            SpBG.color = Color.white;
            LbMapName.color = Color.white;

            if (isHellMode)
            {
                if ((index + 1) % UITreasureMapItem.BossCount == 0) // 보스
                {
                    SpBoxBody.cachedGameObject.SetActive(false);
                }
                else // 상자 애니
                {
                    // A 0.5 s ping-pong tilt between z -2 and the target rotation marks the
                    // current hell box.
                    TweenRotation TR = TweenRotation.Begin(SpBoxBody.gameObject, 0.5f, Quaternion.Euler(new Vector3(20f, 0f, 2f)));
                    TR.from = new Vector3(0f, 0f, -2f);
                    TR.style = UITweener.Style.PingPong;
                    TR.PlayForward();
                }
                FX_NowStageHellMode.gameObject.SetActive(true);
            }
            else if (PigModel != null)
            {
                // Passing false keeps the model's local pose, so the shared model moves to this
                // node with the offset set when it was created.
                PigModel.transform.SetParent(cachedTransform, false);
                PigModel.SetActive(true);
                PlayPigAnimation(1f);
            }
        }
        // 오픈전 상태
        else if (index > Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex])
        {
            // A future boss stage shows only the greyed background and label, with no box.
            if (isHellMode && (index + 1) % UITreasureMapItem.BossCount == 0)
            {
                SpBoxBody.cachedGameObject.SetActive(false);
            }
            SpHighBoxCover.color = Color.grey;
            SpBoxBody.color = Color.grey;
        }
        // 지나간 상태
        else
        {
            SpHighBoxCover.cachedGameObject.SetActive(false);
            SpBG.color = Color.white;
            LbMapName.color = Color.white;
            SpBoxBody.cachedGameObject.SetActive(false);

            if (isHellMode && (index + 1) % UITreasureMapItem.BossCount == 0)
            {
                SpDeadBoss.cachedGameObject.SetActive(true);
            }
            // 일반던전의 경우 클리어한 마지막 스테이지에도 돼지를 놔둬야함.
            else if (!isHellMode && index == TMaps.Datas.Length - 1 && PigModel != null)
            {
                PigModel.transform.SetParent(cachedTransform, false);
                PigModel.SetActive(true);
                PlayPigAnimation(1f);
            }
        }

        // MainLobbyController 에서 선택된 스테이지가 넘어온 경우
        if (UITreasure_WorldMap.SelectedMapDataIndex == index)
        {
            OnClick();
        }
    }

    void OnEnable()
    {
        // Replays the pig animation each time the node becomes active, subject to the checks in
        // PlayPigAnimation.
        PlayPigAnimation(1f);
    }

    void OnClick()
    {
        // Zero wait plays the attack at once when tapped.
        PlayPigAnimation(0f);

        if (isHellMode)
        {
            Popup_TreasureMapHell.instance.OpenPopup(RaceIndex, CurrentDataIndex, PigModel, null);
        }
        else
        {
            Popup_TreasureMap.instance.OpenPopup(RaceIndex, CurrentDataIndex, null);
        }
    }

    private void PlayPigAnimation(float fWaitTime)
    {
        if (PigModel == null)
            return;

        StopAllCoroutines();

        // StartCoroutine cannot run on an inactive object, so the call is skipped instead.
        if (!cachedGameObject.activeSelf || !cachedGameObject.activeInHierarchy)
            return;

        // Only the node at the account's current stage animates the model.
        if (CurrentDataIndex != Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex])
            return;

        StartCoroutine(CorPigAni(fWaitTime));
    }

    private IEnumerator CorPigAni(float fWaitTime)
    {
        // Hell models are not animated here.
        if (isHellMode) yield break;
        if (PigAnim == null) yield break;

        if (fWaitTime > 0f)
            yield return new WaitForSeconds(fWaitTime);

        // Cross-fades into the attack over 0.2 s, then queues Idle to start after it finishes.
        PigAnim.CrossFade("Attack_A", 0.2f);
        PigAnim.PlayQueued("Idle", QueueMode.CompleteOthers);
    }

    public void StartMovePage()
    {
    }

    public void EndMovePage()
    {
        // Normal-mode nodes keep the pig as SetData placed it; only hell nodes re-home their model
        // after a slide.
        if (!isHellMode) return;
        if (PigModel == null) return;

        NGUITools.SetLayer(PigModel, cachedGameObject.layer);

        PigModel.transform.SetParent(cachedTransform, false);

        // Puts the model's render queue in front of the stage background so it draws over the NGUI
        // sprite.
        RenderQueueModifier RQM = PigModel.GetComponent<RenderQueueModifier>();
        if (RQM == null) RQM = PigModel.AddComponent<RenderQueueModifier>();
        RQM.m_target = SpBG;
        RQM.m_type = RenderQueueModifier.RenderType.FRONT;

        // Hides the boss once defeated; e.g. progress 7 and CurrentDataIndex 4 gives 4 < 7 and 5 %
        // 5 == 0.
        if (CurrentDataIndex < Singleton<AccountInfo>.instance.stage.treasureStage[RaceIndex] && (CurrentDataIndex + 1) % UITreasureMapItem.BossCount == 0)
        {
            PigModel.SetActive(false);
        }
        else
        {
            PigModel.SetActive(true);
        }

        PlayPigAnimation(1f);
    }
}
