/*
 * Shows up to four reward entries for a list of hero indexes: OpenPopup stores the list, fills the
 * fixed slots, then opens the window, while the instance property and Awake keep one registered
 * popup and load its prefab on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Popup_PictorialBookReward : SingletonUiInterface
{
    protected static Popup_PictorialBookReward s_Instance = null;
    [SerializeField]
    private UIPictorialBookRewardInfo[] rewardInfos = new UIPictorialBookRewardInfo[4];
    private List<int> list_heroes;

    public Popup_PictorialBookReward()
    {
    }

    #region [ Instance ]
    public static bool IsInstantiate()
    {
        return (s_Instance != null);
    }
    #endregion
    public override void Init()
    {
        base.Init();
    }

    public void OpenPopup(List<int> hero_indexs, ResultDelegate resultDele = null)
    {
        // The list is kept by reference, so a later UpdateRewardInfo reads whatever it then holds.
        list_heroes = hero_indexs;
        UpdateRewardInfo();
        OpenWindow(resultDele);
    }

    /// <summary>
    /// Slot i shows list_heroes[i] when the list is long enough and is hidden otherwise; with two
    /// heroes, slots 0 and 1 are filled and 2 and 3 hidden.
    /// </summary>
    public void UpdateRewardInfo()
    {
        for (int i = 0; i < rewardInfos.Length; i++)
        {
            if (list_heroes.Count <= i)
            {

                rewardInfos[i].cachedGameObject.SetActive(false);
            }
            else
            {
                rewardInfos[i].cachedGameObject.SetActive(true);
                rewardInfos[i].SetData(list_heroes[i]);
            }
        }
    }

    public void ClosePopup()
    {
        base.CloseWindow(false, false, true);
    }

    #region [ Instance ]
    public static Popup_PictorialBookReward instance
    {
        get
        {
            if ( s_Instance == null )
            {
                s_Instance  = FindObjectOfType(typeof(Popup_PictorialBookReward)) as Popup_PictorialBookReward;
            }
            if ( s_Instance == null )
            {
                GameObject resObject = UnityEngine.Object.Instantiate(
                    ResourceManager.LoadData<GameObject>(
                    AssetBundleNames.UIHeroMng
                    , typeof(Popup_PictorialBookReward).Name
                    , ResourceManager.StringKeys.ext)
                    ) as GameObject;
                s_Instance  = resObject.GetComponent(typeof(Popup_PictorialBookReward)) as Popup_PictorialBookReward;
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
        if ( s_Instance == null )
        {
            s_Instance  = cachedGameObject.GetComponent<Popup_PictorialBookReward>();
        }
        else if ( s_Instance != this )
        {
            // A second instance removes just this component and the first stays registered.
            Destroy(this);
        }
    }
    #endregion
}
