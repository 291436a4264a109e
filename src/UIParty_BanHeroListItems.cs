/*
 * One row of the ban-hero picker. It shows up to as many heroes as it has icon sprites, taken from
 * an int array in which 0 marks an empty cell. The row shares the selection marker SpSelectLine
 * and the static UIParty_SelectBanHero.iSelectedBanHeroIndex with its window. Tapping a hero moves
 * the marker onto that icon, stores the hero value, enables the confirm button and moves the
 * scroll view so the row sits inside the clipped area. When a reused row is refilled, SetData puts
 * the marker back on the stored hero, or hides it if it sat on an icon that now shows a different
 * hero.
 */
using UnityEngine;

public class UIParty_BanHeroListItems : MonoBehaviour
{
    private Transform mTrans;
    protected GameObject mGo;

    private UIParty_SelectBanHero SelectWindow;
    public UISprite[] SpHeroIcons;
    public UISprite[] SpHeroGrade;
    public UISprite[] SpHeroClass;

    private int[] iHerosIndex;
    private UIScrollView ScrollParent;

    [HideInInspector]
    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null)
            {
                mTrans = transform;
            }

            return mTrans;
        }
    }

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null)
            {
                mGo = gameObject;
            }

            return mGo;
        }
    }

    public void SetData(UIParty_SelectBanHero Window, int [] Heros, UIScrollView Scroll)
    {
        SelectWindow = Window;
        iHerosIndex = Heros;
        ScrollParent = Scroll;

        for (int i = 0; i < SpHeroIcons.Length; i++)
        {
            // Cells past the end of the array or holding 0 are hidden.
            if (i < iHerosIndex.Length && iHerosIndex[i] > 0)
            {
                if (!SpHeroIcons[i].cachedGameObject.activeSelf)
                    SpHeroIcons[i].cachedGameObject.SetActive(true);

                ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(iHerosIndex[i]);

                SpHeroIcons[i].spriteName = resCreature.IconName;
                // The star level is the millions digit of the hero value; for example, 3012345 /
                // 1000000 gives 3, and % 10 keeps 3.
                int StarLevel = iHerosIndex[i] / 1000000 % 10;
                SpHeroGrade[i].spriteName = Utility.Game.GetGradeStarOfSprite(resCreature.Grade, StarLevel, resCreature.Type);
                SpHeroGrade[i].AdjustBaseSize();
                SpHeroClass[i].spriteName = Utility.Game.GetHeroClassSprite(resCreature.Class);

                // Reselecting through OnClick_Hero also runs the scroll adjustment below.
                if (iHerosIndex[i] == UIParty_SelectBanHero.iSelectedBanHeroIndex)
                    OnClick_Hero(SpHeroIcons[i]);
                else
                {
                    // Rows are reused while scrolling, so the marker may still be attached to this
                    // icon from an earlier hero.
                    if (SelectWindow.SpSelectLine.cachedTransform.parent == SpHeroIcons[i].cachedTransform)
                        SelectWindow.SpSelectLine.cachedGameObject.SetActive(false);
                }
            }
            else
            {
                if (SpHeroIcons[i].cachedGameObject.activeSelf)
                    SpHeroIcons[i].cachedGameObject.SetActive(false);
            }
        }
    }

    public void OnClick_Hero(UISprite SpIcon)
    {
        int HeroIndex = 0;
        // Finds the tapped icon by reference. No match, or a match on a cell holding 0, leaves
        // HeroIndex at 0 and returns.
        for (int i = 0; i < SpHeroIcons.Length; i++)
        {
            if (SpIcon != SpHeroIcons[i])
                continue;

            HeroIndex = iHerosIndex[i];
            break;
        }

        if (HeroIndex == 0)
            return;

        // Reparents the shared marker onto the icon and resets its local transform so it sits
        // centered on it.
        SelectWindow.SpSelectLine.cachedTransform.parent = SpIcon.cachedTransform;
        SelectWindow.SpSelectLine.cachedTransform.localPosition = Vector3.zero;
        SelectWindow.SpSelectLine.cachedTransform.localRotation = Quaternion.identity;
        SelectWindow.SpSelectLine.cachedTransform.localScale = Vector3.one;

        if (!SelectWindow.SpSelectLine.cachedGameObject.activeSelf)
            SelectWindow.SpSelectLine.cachedGameObject.SetActive(true);

        UIParty_SelectBanHero.iSelectedBanHeroIndex = HeroIndex;
        SelectWindow.BtSelectComplete.isEnabled = (UIParty_SelectBanHero.iSelectedBanHeroIndex != 0);


        //-------------------------------
        //---스크롤 뷰 재조정
        //-------------------------------
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(ScrollParent.transform, this.cachedTransform);

        // The clip region's y is its center and w its height. A center of 0 and a height of 400
        // give -200 and 200, which the next two lines narrow to -196 and 196.
        float topBounds = ScrollParent.panel.finalClipRegion.y - ScrollParent.panel.finalClipRegion.w * 0.5f;
        float bottomBounds = ScrollParent.panel.finalClipRegion.y + ScrollParent.panel.finalClipRegion.w * 0.5f;
        topBounds += 4.0f;
        bottomBounds -= 4.0f;

        Vector3 restrictOffset = Vector3.zero;

        // A row whose bottom lies below the lower edge gives an upward offset; for example, min.y
        // -210 against -196 gives +14. A row past the upper edge gives a downward offset.
        if (bounds.min.y < topBounds)
        {
            restrictOffset.y += topBounds - bounds.min.y;
        }

        if (bounds.max.y > bottomBounds)
        {
            restrictOffset.y -= bounds.max.y - bottomBounds;
        }

        // Offsets with a squared length of 0.1 or less are ignored. The target is rounded to whole
        // units, and the spring strength set by Begin is replaced with 8.
        if (restrictOffset.sqrMagnitude > 0.1f)
        {
            Vector3 constrainTargetPos = ScrollParent.transform.localPosition + restrictOffset;
            constrainTargetPos.x = Mathf.Round(constrainTargetPos.x);
            constrainTargetPos.y = Mathf.Round(constrainTargetPos.y);
            SpringPanel sp = SpringPanel.Begin(ScrollParent.panel.gameObject, constrainTargetPos, 13f);
            sp.strength = 8f;
        }
        else
        {
            // When no move is needed, the scroll view gets a release call instead.
            ScrollParent.Press(false);
        }

        //--------------------------------
    }
}
