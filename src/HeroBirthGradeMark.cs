/*
 * Shows a hero's birth-grade mark sprite, and builds that grade's sprite key and localized title
 * text. Grades of zero or less produce an empty sprite name and empty strings, while grade 3, for
 * example, maps to the key "HeroBirthGrade_3".
 */
using UnityEngine;

public class HeroBirthGradeMark : MonoBehaviour
{
    protected GameObject mGo = null;

    /// <summary>
    /// Caches gameObject on first access so later reads skip the lookup.
    /// </summary>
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

    public UILabel LbName;   
    public UISprite SpMark;      //조합상 계급 

    private static readonly string StrHeroBirhGradeTag = "HeroBirthGrade_{0}";

    public void SetData(int InBirthGrade)
    {
        // The name label is always cleared and hidden; only the sprite shows the grade.
        if (LbName != null)
        {
            LbName.text = string.Empty;
            LbName.cachedGameObject.SetActive(false);
        }

        if (SpMark != null)
        {
            if (InBirthGrade > 0)
            {
                Utility.Game.sharedSB.Length = 0;
                Utility.Game.sharedSB.AppendFormat(StrHeroBirhGradeTag, InBirthGrade);
                SpMark.spriteName = Utility.Game.sharedSB.ToString();
                // Resizes the sprite to the base size of its newly assigned image.
                SpMark.AdjustBaseSize();
                Utility.Game.sharedSB.Length = 0;
            }
            else
            {
                SpMark.spriteName = string.Empty;
            }
        }
    }

    public static string GetHeroBirthGradeKey(int InBirthGrade)
    {
        if (InBirthGrade <= 0)
            return string.Empty;

        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(StrHeroBirhGradeTag, InBirthGrade);
        return Utility.Game.sharedSB.ToString();
    }

    public static string GetTitleNameHeroBirthGrade(int InBirthGrade)
    {
        if (InBirthGrade <= 0)
            return string.Empty;

        // The key string is taken before the builder is reset, so reusing the shared builder for
        // the title leaves it intact. The title is the localized grade text, a space, then the
        // localized hero word.
        string StrTemp = GetHeroBirthGradeKey(InBirthGrade);
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat("{0} {1}", Localization.Get(StrTemp), Localization.Get(LocKeys.Hero));
        return Utility.Game.sharedSB.ToString();
    }
}
