using UnityEngine;

/// <summary>
/// 영웅 합성 재료 목록 창을 처리
/// </summary> 
public class Popup_HeroCombineMaterialList : SingletonUiInterface
{
    /// <summary>
    /// One popup per scene: Awake destroys extra copies and OnDestroy clears the reference so it
    /// can be created again.
    /// </summary>
    protected static Popup_HeroCombineMaterialList s_Instance = null;

    public UIHeroDetailInfo[] uiHeroDetailInfo_MaterialList;
    public UIHeroDetailInfo[] uiHeroDetailInfo_AcquireList;

    private HeroCombineChecker mHeroCombineCheck;

    public static Popup_HeroCombineMaterialList instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_HeroCombineMaterialList)) as Popup_HeroCombineMaterialList;
            }
            if (s_Instance == null)
            {
                // When there is no instance in the scene, one is loaded from the asset bundle and
                // Init is called, because Awake has already run before the component is fetched.
                GameObject newObject = GameObject.Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIHeroCombine, typeof(Popup_HeroCombineMaterialList).Name
                    , ResourceManager.StringKeys.ext)) as GameObject;

                s_Instance = newObject.GetComponent(typeof(Popup_HeroCombineMaterialList)) as Popup_HeroCombineMaterialList;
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
            s_Instance = cachedGameObject.GetComponent<Popup_HeroCombineMaterialList>();
        }
        else if (s_Instance != this)
        {
            // Destroys only this component; the duplicate GameObject stays.
            Destroy(this);
        }
    }

    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// InHeroCombineCheck정보로 해당 아이템에 대하여 재료 얻는 방법을 설명해 줍니다.<br />
    /// 해당 창을 열기 이전에 <br />
    /// InHeroCombineCheck.SetTargetHero <br />
    /// InHeroCombineCheck.UpDateMaterialHero <br />
    /// 의 함수를 호출해 await 명확히 해야 함.
    /// </summary>
    /// <param name="InHeroCombineCheck"></param>
    public void OpenUI(HeroCombineChecker InHeroCombineCheck, ResultDelegate result = null)
    {
        // The checker has to be set before the list updates, which read it; SetTargetHero must
        // already have been called on it.
        OpenWindow(result);
        mHeroCombineCheck = InHeroCombineCheck;
        UpdateMaterialList();
        UpdateAcquireList();
    }

    /// <summary>
    /// 창을 닫는다.
    /// </summary>
    public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
    {
        // Cleared so a closed popup does not keep the checker alive.
        mHeroCombineCheck = null;
        base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
    }


    #region XIB_Event
    public void OnClick_Close()
    {
        CloseWindow();
    }
    #endregion // XIB_Event

    #region <Update> Window Update
    /// <summary>
    /// 필요한 재료 정보를 업데이트 해줍니다 <br />
    /// 창을 열기 전에는 호출되지 않도록 해야 합니다.
    /// </summary>
    private void UpdateMaterialList()
    {
        HeroCombineChecker.MaterialHero? mMaterialHero = null;
        for (int i = 0; i < uiHeroDetailInfo_MaterialList.Length; ++i)
        {
            // Slots are 1-based; rows past the registered count are hidden. A hidden row is never
            // shown again here, even if a later recipe has more slots.
            mHeroCombineCheck.GetMaterialHero(i + 1, out mMaterialHero);
            if (mMaterialHero.HasValue == true)
            {
                uiHeroDetailInfo_MaterialList[i].SetData(mMaterialHero.Value.Condition);
            }
            else
            {
                uiHeroDetailInfo_MaterialList[i].cachedGameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 재료를 얻을 수 있는 방법에 대하여 업데이트 해줍니다.  <br />
    /// 창을 열기 전에는 호출되지 않도록 해야 합니다.
    /// </summary>
    private void UpdateAcquireList()
    {
        HeroCombineChecker.MaterialHero? mMaterialHero = null;
        for (int i = 0; i < uiHeroDetailInfo_AcquireList.Length; ++i)
        {
            mHeroCombineCheck.GetMaterialHero(i + 1, out mMaterialHero);
            if (mMaterialHero.HasValue == true)
            {
                uiHeroDetailInfo_AcquireList[i].SetData(mMaterialHero.Value.Condition);
            }
            else
            {
                uiHeroDetailInfo_AcquireList[i].cachedGameObject.SetActive(false);
            }
        }
    }
    #endregion // <Update> Window Update
}
