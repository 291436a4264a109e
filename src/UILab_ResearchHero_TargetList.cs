/*
 * Shows the research controller's target heroes in a fixed row of slots and toggles a lock that
 * decides whether those targets can still be changed. Awake points every slot's selection callback
 * at OnSelectedHeroInfo. RefreshList rebuilds the slots from
 * Lab_ResearchHeroCtrl.Instance.mTargetHeroList. OnClickCommand flips the lock after checking that
 * evolution is possible, then slides the material list and notifies listeners. The lock field is
 * shared by the selection handler, the command label and the slide direction.
 */
using UnityEngine;

public class UILab_ResearchHero_TargetList : MonoBehaviour
{
    public UIHeroInfo[] uiHeroInfoList;

    public UILabel LbCommand;
    public UIButton BtCommand;

    public UISprite[] SpHeroInfoBackList;
    /// <summary>
    /// When true, slot clicks are ignored and the command label reads Release. Only OnClickCommand
    /// flips it; Reset and Clear set it back to false.
    /// </summary>
    bool bControlLock = false;

    public EmptyDelegate OnUpdateHeroInfo;
    public BoolDelegate OnUpdateLock;

    public TweenPosition twSlideMtrlList;
    public ButtonSlider Slider_Grade;

    //////////////////////////////////////////
    private void Awake()
    {
        for( int i=0; i< uiHeroInfoList.Length; ++i ) {
            uiHeroInfoList[i].OnSelectedHero = OnSelectedHeroInfo;
        }
    }

    public void Reset()
    {
        bControlLock = false;
        RefreshList();

        // Snaps the slide to its end point without animating, which matches the unlocked state
        // reached by PlayForward.
        twSlideMtrlList.cachedTransform.localPosition = twSlideMtrlList.to;
        twSlideMtrlList.enabled = false;
    }
    public void Clear()
    {
        // Only drops the lock and leaves the slots, label and tween unchanged.
        bControlLock = false;
    }

    public void RefreshList()
    {
        // iEnd carries over into the second loop. For example, with 2 targets and 5 slots, slots
        // 0-1 show hero data with their back sprites hidden, and slots 2-4 are hidden with their
        // back sprites shown. The target count must not exceed the length of either array.
        int iEnd = 0;
        for( iEnd = 0; iEnd < Lab_ResearchHeroCtrl.Instance.mTargetHeroList.Count; ++iEnd ) {
            if( !uiHeroInfoList[iEnd].cachedGameObject.activeSelf ) {
                uiHeroInfoList[iEnd].cachedGameObject.SetActive(true);
            }
            if( SpHeroInfoBackList[iEnd].cachedGameObject.activeSelf ) {
                SpHeroInfoBackList[iEnd].cachedGameObject.SetActive(false);
            }
            uiHeroInfoList[iEnd].SetData( Lab_ResearchHeroCtrl.Instance.mTargetHeroList[iEnd].hInfo );
        }
        for( ; iEnd < uiHeroInfoList.Length; ++iEnd ) {
            if( uiHeroInfoList[iEnd].cachedGameObject.activeSelf ) {
                uiHeroInfoList[iEnd].cachedGameObject.SetActive(false);
            }
            if( !SpHeroInfoBackList[iEnd].cachedGameObject.activeSelf ) {
                SpHeroInfoBackList[iEnd].cachedGameObject.SetActive(true);
            }
        }
        RefreshCommandBtn();
    }
    void RefreshCommandBtn()
    {
        // An empty target list disables the button.
        if( Lab_ResearchHeroCtrl.Instance.mTargetHeroList.Count == 0 ) {
            BtCommand.isEnabled = false;
        }
        else {
            BtCommand.isEnabled = true;
        }

        if( bControlLock ) {
            LbCommand.text = Localization.Get(LocKeys.Release);
        }
        else {
            LbCommand.text = Localization.Get(LocKeys.Decision);
        }
    }
    //////////////////////////////////////////
    public void OnClickCommand()
    {
        // With no targets, a click does nothing.
        if( Lab_ResearchHeroCtrl.Instance.mTargetHeroList.Count > 0 ) {
            // Chosen materials are cleared on both lock and unlock.
            Lab_ResearchHeroCtrl.Instance.ClearAllMaterialHero();
            if( !bControlLock ) {
                Lab_ResearchHeroCtrl.Instance.UpdateUsableMaterialHero();
                // Only when locking: if evolution is not possible, a message shows the first
                // target's grade and the missing material count. The method then returns, so the
                // lock stays off.
                if( false == Lab_ResearchHeroCtrl.Instance.CanEvolution() ) {
                    int iGradeLevel  = Lab_ResearchHeroCtrl.Instance.mTargetHeroList[0].hInfo.grade;
                    int iNeedCount = Lab_ResearchHeroCtrl.Instance.GetMaterialCountOfNoEnough();
                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat( Localization.Get( LocKeys.Laboratory_EvolutionMsg5), iGradeLevel, iNeedCount);
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup( MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString(), null, null );
                    Utility.Game.sharedSB.Length = 0;

                    return;
                }
            }

            bControlLock = !bControlLock;
            RefreshCommandBtn();

            // Locking slides the material list back toward its start, and unlocking slides it
            // forward again.
            if( bControlLock ) {
                twSlideMtrlList.PlayReverse();
            }
            else {
                twSlideMtrlList.PlayForward();
            }

            if( OnUpdateLock!= null ) {
                OnUpdateLock(bControlLock);
            }

            Slider_Grade.FoldSlider(false);

        }
    }

    void OnSelectedHeroInfo( HeroInfo InHeroInfo )
    {
        // Targets cannot be removed while locked.
        if( bControlLock ) return;

        // The clicked hero is matched by reference and removed. The loop breaks right away because
        // RemoveTargetHero changes the list being iterated.
        for( int i =0; i < Lab_ResearchHeroCtrl.Instance.mTargetHeroList.Count; ++i ) {
            if( Lab_ResearchHeroCtrl.Instance.mTargetHeroList[i].hInfo == InHeroInfo ) {
                Lab_ResearchHeroCtrl.Instance.RemoveTargetHero(InHeroInfo);
                RefreshList();

                Slider_Grade.FoldSlider(false);

                if( OnUpdateHeroInfo != null ) {
                    OnUpdateHeroInfo();
                }

                break;
            }
        }
    }
}
