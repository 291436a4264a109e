/*
 * Drives the resource research screen, which combines a pooled wrap list of resource items, a
 * remaining key label, and a 3D model animation with a looping sound chosen from the research
 * state. Awake registers refresh callbacks on Lab_ResearchResCtrl, builds the item pool and hides
 * the object until OpenUI. While the object is active, a half-second coroutine refreshes the key
 * label and every item's data. FixedUpdate toggles each visible item's cull effect by whether its
 * rect lies inside the clip panel. eOldState and strSoundKey link Update3DModel to the sound
 * coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UILab_ResearchRes : MonoBehaviour
{
    public UILabel LbRemainKey;

    public UIScrollView ScrollView;
    public UIWrapContent WrapContent;              // 리스트 컨텐츠
    
	/// <summary>
	/// Filled on first access of cachedGameObject, then reused.
	/// </summary>
	protected GameObject mGo = null;
    [HideInInspector]
    public GameObject cachedGameObject
    {
        get {
            if (mGo==null) {
                mGo = gameObject;
            }
            return mGo;
        }
    }

    public UIPanel ClipPanel;
    bool isDraggingCullEffect = false;

    /// <summary>
    /// Size of the item pool; WrapContent recycles these objects for any number of controller
    /// items.
    /// </summary>
    const int WrapItemMax = 7;
    private List<UILab_Resource> ListResourceItem = new List<UILab_Resource>();
    
    /// <summary>
    /// Last state applied to the model. Setting it to None makes the next Update3DModel replay the
    /// animation and sound for any state other than None.
    /// </summary>
    Lab_ResearchResCtrl.EState eOldState = Lab_ResearchResCtrl.EState.None;
    string strSoundKey = string.Empty;
    /// <summary>
    /// Handle of the running sound loop; null when none is running.
    /// </summary>
    Coroutine SoundPlayTick=null;
    //////////////////////////////////////////////////////////////////////////
    void Awake()
    {
        // Plain assignment replaces any earlier handlers on the controller.
        Lab_ResearchResCtrl.Instance.OnRefreshAllData = RefreshAllData;
        Lab_ResearchResCtrl.Instance.OnRefreshData    = RefreshData;

        WrapContent.onInitializeItem = OnInitializeResourceList;

        InitUIResourceData();
        // Hidden right after setup, so the screen appears only through OpenUI.
        cachedGameObject.SetActive(false);
    }
    void OnEnable()
    {
        // Runs on each activation; Unity stops a GameObject's coroutines when it is deactivated,
        // so at most one tick loop runs at a time.
        StartCoroutine( TickRoutinue() );
        isDraggingCullEffect = false;
    }
    //////////////////////////////////////////////////////////////////////////
    public void OpenUI()
    {
        // Update3DModel only starts sound while the object is active, so the key it sets is picked
        // up after activation below.
        ResetResourceData(true);
        RefreshRemainKey();
        Update3DModel();

        cachedGameObject.SetActive(true);
        // The null check avoids starting a second loop if one is already running.
        if (string.IsNullOrEmpty(strSoundKey)==false && SoundPlayTick==null)
            SoundPlayTick = StartCoroutine(TickSoundPlay());

    }
    public void CloseUI()
    {
        // Clearing the key and state makes the next open re-apply the animation and sound from
        // scratch.
        if (SoundPlayTick != null)
            StopCoroutine(SoundPlayTick);
        SoundPlayTick = null;
        strSoundKey = string.Empty;
        eOldState = Lab_ResearchResCtrl.EState.None;
        
        Lab_ResearchResCtrl.Instance.ResetAllResourceItem();
        Lab_ResearchResCtrl.Instance.CalcRecentlyResearchTime();

        cachedGameObject.SetActive(false);
    }
    
    /////////////////////////////////////////////////

    IEnumerator TickSoundPlay()
    {
        yield return null;
        float fSoundTickTime = 0f;
        // With an empty key, the coroutine ends without playing anything.
        if (string.IsNullOrEmpty(strSoundKey) == false) {
            while (true) {
                Singleton<SoundManager>.instance.Active(null, strSoundKey, eSoundType.SoundsUI);
                // The clip length is read once, so a 2.0 s clip replays every 1.9 s. If the length
                // is 0.1 s or less, the value stays non-positive and is read again on each pass.
                if (fSoundTickTime <= 0f)
                    fSoundTickTime = Singleton<SoundManager>.instance.GetSoundTime(strSoundKey) - 0.1f;
                yield return new WaitForSeconds(fSoundTickTime);
            }
        }
    }
    IEnumerator TickRoutinue()
    {
        while (true) {
            // The key label is refreshed only while keys are below the maximum.
            if( Singleton<AccountInfo>.instance.account.GameKey < Singleton<AccountInfo>.instance.account.GameKeyMax ) {
                RefreshRemainKey();
            }

            // Updates every pooled item, including hidden ones.
            for (int i = 0; i < ListResourceItem.Count; i++ ) {
                ListResourceItem[i].UpdateData();
            }


            yield return new WaitForSeconds(0.5f);
        }
    }
    public void Reset3DModel()
    {
		// 모델 다시 붙여주고...
		Singleton_AssetUI<ModelViewController>.instance.AttachModel_LaboratoryResearch(910020001);
        // Forces the next Update3DModel to replay the animation unless the state is None.
        eOldState = Lab_ResearchResCtrl.EState.None;
    }
    public void Update3DModel()
    {
        Lab_ResearchResCtrl.EState eState  = Lab_ResearchResCtrl.Instance.CalcResearchState();
        // Animation and sound change only when the state changes. Completed and any unlisted state
        // share the Spawn animation and the completed sound.
        if (eState != eOldState) {
            switch( eState ) {
            case Lab_ResearchResCtrl.EState.None:
                    strSoundKey = string.Empty;
                    Singleton_AssetUI<ModelViewController>.instance.ForcePlayAnimation("Idle");
                    break;
            case Lab_ResearchResCtrl.EState.Research:
                    strSoundKey = SoundKeys.sound_research_ing;
                    Singleton_AssetUI<ModelViewController>.instance.ForcePlayAnimation("Attack");
                    break;
            case Lab_ResearchResCtrl.EState.Completed:
            default:
                    strSoundKey = SoundKeys.sound_research_completed;
                    Singleton_AssetUI<ModelViewController>.instance.ForcePlayAnimation("Spawn");
                    break;
            }
            // While the object is hidden, only the key is stored, and OpenUI starts the loop
            // later.
            if (cachedGameObject.activeSelf) {
                if (SoundPlayTick != null)
                    StopCoroutine(SoundPlayTick);
                SoundPlayTick = StartCoroutine(TickSoundPlay());
            }
            
        }
        eOldState = eState;
	}
    public void RefreshRemainKey()
    {
        int iRemainKey = Lab_ResearchResCtrl.Instance.GetRemainKey();
        Utility.Game.sharedSB.Length = 0;
        // N0 adds group separators and no decimals; for example, 12345 becomes "12,345" in
        // cultures that use commas.
        Utility.Game.sharedSB.AppendFormat("{0:N0}", iRemainKey);
        LbRemainKey.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }


    //////////////////////////////////////////////////////////////////////////
	// Resource Ctrl CallBack
    void RefreshAllData()
    {
        WrapContent.UpdateDatas();
        RefreshRemainKey();
        Update3DModel();
    }
    void RefreshData(int InIndex)
    {
        // The item is found by matching iRefIndex among the visible pooled items.
        for (int i = 0; i < ListResourceItem.Count; ++i) {
            // Only the first visible match is refreshed; a hidden item with that index is skipped.
            if (ListResourceItem[i].cachedGameObject.activeSelf && ListResourceItem[i].iRefIndex == InIndex) {
                ListResourceItem[i].RefreshData();
                break;
            }
        }

        RefreshRemainKey();
    }

    //////////////////////////////////////////////////////////////////////////
	// UIWrap List
    void InitUIResourceData()
    {
        // The guard builds the pool only once.
        if (ListResourceItem.Count == 0) {
            Utility.Game.sharedSB.Length = 0;
            Transform myTransform = WrapContent.transform;
            UnityEngine.Object prefab = UILaboratory.GetPrefab_UILabResourceItem();
            for (int i = 0; i < WrapItemMax; ++i) {
                GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                // Names run from resitem_000 to resitem_006.
                Utility.Game.sharedSB.AppendFormat("resitem_{0:D3}", i);
                go.name = Utility.Game.sharedSB.ToString();
                Utility.Game.sharedSB.Length = 0;

                Transform t = go.transform;
                t.parent = myTransform;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;

                UILab_Resource item = go.GetComponent<UILab_Resource>();
                ListResourceItem.Add(item);
            }
        }
    }
    void ResetResourceData(bool bUpdateData)
    {
        // The wrap counts indices downward from 0. For example, 10 items give minIndex -9, and
        // realIndex runs from -9 to 0.
        WrapContent.minIndex = -1 * (Lab_ResearchResCtrl.Instance.GetResourceItemCount() - 1);

        for (int i = 0; i < ListResourceItem.Count; ++i) {
            // Pool slots beyond the item count are hidden. For example, with 3 items, slots 0-2
            // show and slots 3-6 hide.
            ListResourceItem[i].cachedGameObject.SetActive(i< Lab_ResearchResCtrl.Instance.GetResourceItemCount());
        }
        if (WrapContent.cachedGameObject.activeSelf == false) {
            WrapContent.cachedGameObject.SetActive(true);
        }

        if (bUpdateData) {
            // Only OpenUI passes true, which puts the children back at their starting positions.
            WrapContent.ResetChildPositions();
        }
    }
    void OnInitializeResourceList(GameObject go, int wrapIndex, int realIndex)
    {
        // Abs turns the negative wrap index into a controller item index. The pooled item is
        // picked by wrapIndex, so the pool order must match the wrap children's order.
        realIndex = Mathf.Abs(realIndex);
        if (Lab_ResearchResCtrl.Instance.GetResourceItemCount() > realIndex) {
            if (ListResourceItem[wrapIndex].cachedGameObject.activeSelf== false)
                ListResourceItem[wrapIndex].cachedGameObject.SetActive(true);
            ListResourceItem[wrapIndex].SetData(realIndex);
        }
        else {
            if (ListResourceItem[wrapIndex].cachedGameObject.activeSelf)
                ListResourceItem[wrapIndex].cachedGameObject.SetActive(false);
        }
    }
     
    
    //////////////////////////////////////////////////////////////////////////
    // CullEffect
    void FixedUpdate()
    {
        UpdateCullEffect();
    }

    void UpdateCullEffect()
    {
        // Only active items whose cull effect is enabled are checked on each physics step.
        for (int i = 0; i < ListResourceItem.Count; ++i) {
            if (ListResourceItem[i].cachedGameObject.activeSelf==false)
                continue;
            if (ListResourceItem[i].isEnableCullEffect == false)
                continue;
            // update
            ListResourceItem[i].UpdateCullEffect(ClipPanel.IsInBox(ListResourceItem[i].CullEffectRect));
        }
    }
}
