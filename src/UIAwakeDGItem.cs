/*
 * Drives one row in a scrollable list of awaken dungeons. SetData fills the row from a
 * ResAwakenDungeon and restores its expanded state. OnClick toggles the expand panel, resizes the
 * background and springs the parent scroll view so the opened row stays inside the clip area.
 * onRepositionTable, hooked into the parent UITable, snaps the table back after a collapse. The
 * expanded flag is written back into the data object, so a row rebuilt from the same data reopens.
 * SetData must run before any click handler, because they read AwakenInfo, tbl and scrollView,
 * which it sets.
 */
using UnityEngine;

public class UIAwakeDGItem : MonoBehaviour
{
    private Transform mTrans;
    protected GameObject mGo;
    [HideInInspector]
    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null)
                mTrans = transform;
            return mTrans;
        }
    }
    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null)
                mGo = gameObject;
            return mGo;
        }
    }

    public GameObject       Expand;
    public GameObject       Default;

    public UIButton         BtInstantComplete;
    public UISprite         SpConstellation;
    public UISprite         SpLastLevelMark;
    public UISprite         SpBG;

    public UILabel          LbName;

    public GlobalBuffMark   Buff_NeedKey;

    private UITable         tbl;
    private UIScrollView    scrollView;
    private Vector3         vOriginalPos = new Vector3();
    private ResAwakenDungeon AwakenInfo;

    public void SetData(ResAwakenDungeon Info)
    {
        AwakenInfo = Info;

        // The cast happens before the +1, so Week 0 gives constellation value 1 and Week 2 gives
        // value 3.
        ResCreature.eConstellation con = (ResCreature.eConstellation)AwakenInfo.Week + 1;

        // The shared builder is emptied before and after use so leftover text is neither read here
        // nor left for the next user; the sprite name is ConstellationImage, then the enum's name,
        // then ConstellationSelect.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.Append(UIConstellationDungeon.ConstellationImage);
        Utility.Game.sharedSB.Append(con.ToString());
        Utility.Game.sharedSB.Append(UIConstellationDungeon.ConstellationSelect);
        SpConstellation.spriteName = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        if(SpLastLevelMark.cachedGameObject.activeSelf != AwakenInfo.IsLastClearMark)
            SpLastLevelMark.cachedGameObject.SetActive(AwakenInfo.IsLastClearMark);

        BtInstantComplete.cachedGameObject.SetActive(AwakenInfo.isClear);

        // With no map found, the name label keeps its old text and the key cost buff is cleared to
        // None with a value of 0.
        ResMap map = ResourceManager.instance.GetResMap(AwakenInfo.mapIndex);
        if(map != null)
        {
            LbName.text = map.Name;
            Buff_NeedKey.SetOriginalValue(ResGlobalBuff.eClass.Signkey_Dec, map.AdmissionKey, 1);
        }
        else
        {
            Buff_NeedKey.SetOriginalValue(ResGlobalBuff.eClass.None, 0f, 1);
        }

        Expand.SetActive(AwakenInfo.isExpand);

        // The row must sit under a UITable; each row's SetData assigns onReposition rather than
        // adding to it, so only the row set last receives the callback.
        tbl = GetComponentInParent<UITable>();
        scrollView = GetComponentInParent<UIScrollView>();
        tbl.onReposition = onRepositionTable;

        // The table position recorded here is the baseline that onRepositionTable restores.
        vOriginalPos = tbl.cachedTransform.localPosition;

        // The panel is switched off and then toggled back on through OnClick, so a restored row
        // takes the same path as a user click: height 166, bounds recomputed, scroll adjusted,
        // table repositioned.
        if(Expand.activeSelf)
        {
            // 테이블 위치 바꾸기 화면 밖으로 날아가서
            Expand.SetActive(false);
            OnClick();
        }
        else				// 미리 만들어놓기
        {
            SpBG.height = 100;
        }
    }

    void onRepositionTable()
    {
        // Runs only when the table has moved below its recorded y while this row is collapsed; the
        // table snaps back and the scroll target drops by the expand panel height last measured,
        // e.g. 66 units.
        if (tbl.cachedTransform.localPosition.y < vOriginalPos.y && !Expand.activeSelf)
        {
            tbl.cachedTransform.localPosition = vOriginalPos;

            Vector3 pos = scrollView.transform.localPosition;
            pos.y -= cachedBounds;
            SpringPanel.Begin(scrollView.gameObject, pos, 13F).strength = 8F;
        }
    }

    ////////// Resize /////////
    public UnityEngine.Bounds bounds
    {
        // Measured once and reused until OnClick clears mCalculatedBounds after a size change.
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                UnityEngine.Transform relativeTo = cachedTransform;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(relativeTo, relativeTo);
            }
            return mBounds;
        }
    }

    public UnityEngine.Bounds expandBounds
    {
        get
        {
            if (!mCalculatedExpandBounds)
            {
                mCalculatedExpandBounds = true;
                UnityEngine.Transform relativeTo = Expand.transform;
                mExpandBounds = NGUIMath.CalculateRelativeWidgetBounds(relativeTo, relativeTo);
            }
            return mExpandBounds;
        }
    }

    protected bool mCalculatedBounds = false;
    protected UnityEngine.Bounds mBounds;

    protected bool mCalculatedExpandBounds = false;
    protected UnityEngine.Bounds mExpandBounds;

    /// <summary>
    /// Height of the expand panel from the last open; stays 0 until the row is opened with both
    /// scrollView and tbl present.
    /// </summary>
    float cachedBounds = 0f;
    //////////////////////////

    public void OnClick()
    {
        Expand.SetActive(!Expand.activeSelf);

        AwakenInfo.isExpand = Expand.activeSelf;

        if (Expand.activeSelf)
        {
            // Flags are cleared before bounds is read below, so the size includes the panel just
            // activated.
            mCalculatedBounds = false;
            mCalculatedExpandBounds = false;
            SpBG.height = 166;
            
            // 열릴때로 화면 밖으로 나가지 않게 조절 

            if (scrollView != null && tbl != null)
            {
                float ClipOffSetY = scrollView.panel.clipOffset.y;
                // Clip height taken from the region size minus the gap between its centre and the
                // clip offset; with w 800, centre y -50 and offset y -50 it is 800.
                float ClipOriginHeight = scrollView.panel.finalClipRegion.w - (scrollView.panel.finalClipRegion.y - scrollView.panel.clipOffset.y);
                float PanelY = scrollView.panel.transform.localPosition.y;
                // Bottom edge of the row, including its opened panel, in the table's space.
                float resultY = cachedTransform.localPosition.y - bounds.size.y;

                cachedBounds = expandBounds.size.y;

                float outY = 0;
                // The limit is the bottom of the visible area; with a limit of -800 and resultY of
                // -900, outY is 800-900 = -100, so the scroll target rises by 100 and the row
                // comes back into view.
                if (-ClipOriginHeight + ClipOffSetY > resultY)
                {
                    outY = Mathf.Abs(-ClipOriginHeight + ClipOffSetY) - Mathf.Abs(resultY);
                    Transform tr = scrollView.transform;
                    Vector3 pos = tr.localPosition;
                    pos.y -= outY;
                    SpringPanel.Begin(scrollView.gameObject, pos, 13f).strength = 8f;
                }
            }
        }
        else
        {
            SpBG.height = 100;
            mCalculatedBounds = false;
            mCalculatedExpandBounds = false;
        }

        // Triggers a table relayout, which then calls onRepositionTable.
        tbl.repositionNow = true;
    }

    public void OnClick_Start()
    {
        // Nothing opens when the map index has no map.
        ResMap map = ResourceManager.instance.GetResMap(AwakenInfo.mapIndex);
        if(map != null)
        {
            MainLobbyController.mc.OpenBattlePartyMng(map, eBattleMode.STAR_AWAKEN_DUNGEON, eUI.UI_PARTY);
        }
    }

    public void OnClick_InstantComplete()
    {
        // Only in the first branch is the dungeon UI looked up so its play count refresh can be
        // the popup callback; if that UI is not open, no popup is shown.
        if(ResourceManager.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.CONSTELLATION_DUNGEON))
        {
			UIConstellationDungeon ui = (UIConstellationDungeon)MainLobbyController.mc.GetUI(eUI.UI_STAR_DUNGEON);
            if(ui != null)
            {
				Popup_InstantComplete.instance.OpenPopup(eBattleMode_Server.MODE_AWAKEN, AwakenInfo.mapIndex, ui.RefreshAwakeDGPlayCount);
			}
        }
        else
        {
			Popup_InstantComplete.instance.OpenPopup(eBattleMode_Server.MODE_AWAKEN, AwakenInfo.mapIndex, null);
		}
    }
}

/////////////////////////////////////////
//            Dungeon Info
/////////////////////////////////////////

public class ResAwakenDungeon
{
    /// <summary>
    /// The index is kept as a float and truncated back to int; integers round-trip exactly up to
    /// 16,777,216.
    /// </summary>
    CryptoFloat MapIndex = new CryptoFloat(UIConstellationDungeon.MapIndex, 0f);
    public int mapIndex
    {
        get
        {
            return (int)MapIndex.value;
        }
        set
        {
            MapIndex.value = (float)value;
        }
    }

    public bool IsEvent;                // 해당 스테이지가 이벤트 스테이지냐?
    public bool IsLastClearMark;        // 해당 스테이지가 마지막 클리어 정보냐?
    public bool isClear;                // 클리어를 했냐?
    public bool isExpand;               // 열어놨는지 확인하기 위해

    /// <summary>
    /// Read by UIAwakeDGItem.SetData as a zero-based constellation number.
    /// </summary>
    public int Week;
    public int Level;
}

public class ResHeroDungeon
{
    CryptoFloat MapIndex = new CryptoFloat(UIConstellationDungeon.MapIndex, 0f);
    public int mapIndex
    {
        get
        {
            return (int)MapIndex.value;
        }
        set
        {
            MapIndex.value = (float)value;
        }
    }

    public int HeroIndex;
    public int OpenMapIndex;
    public int OpenType;
    public bool bEnter;
}
