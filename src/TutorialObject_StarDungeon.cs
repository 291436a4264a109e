/*
 * Runs a tutorial step that highlights a constellation dungeon button. Active prefers today's
 * button when today's dungeon is enabled, and otherwise takes the first enabled day. If none is
 * enabled, the tutorial closes. Update polls the selected week and completes the step once any
 * button has been pressed.
 */
using UnityEngine;

public class TutorialObject_StarDungeon : TutorialObject
{
    [SerializeField]
    private UIConstellationDungeon StarDungeon;
    private GameObject TouchTarget;

	public override GameObject Active(string sub_info)
    {
        // DayOfWeek runs from Sunday as 0 to Saturday as 6, and that value is used directly as an
        // index into BtConstellation.
        int today = (int)AccountInfo.ServerTime.DayOfWeek;
        if (StarDungeon.IsEnableStarDungeon(today))
        {
            TouchTarget = StarDungeon.BtConstellation[today].gameObject;
        }

        if (TouchTarget == null)
        {
            // Fallback scan starting from Sunday. For example, if Wednesday (3) is disabled and
            // Monday (1) is the first enabled day, Monday's button is used.
            for (int i = 0; i <= (int)System.DayOfWeek.Saturday; i++)
            {
                if (StarDungeon.IsEnableStarDungeon(i))
                {
                    TouchTarget = StarDungeon.BtConstellation[i].gameObject;
                    break;
                }
            }
        }

        if (TouchTarget == null)
        {
            Singleton<TutorialManager>.instance.CloseTutorial(false);
            // TouchTarget is null at this point, so null is returned after the tutorial closes.
            return TouchTarget;
        }

        // 5. Panel을 덮어씌워준다.
        CreatePanel(TouchTarget);

		SavedOnClick = true;
		if( is3D )
        {
			Singleton<TutorialManager>.instance.Blocker.Set3DBlocker(this);
		}
        else
		{
			Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;
		}

		

        return TouchTarget;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        if (TouchTarget != null)
		{
            ReleasePanel( TouchTarget );
		}

        TouchTarget = null;
        SavedOnClick = false;
	}

    void Update()
    {
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			return;
		}
		
		// A value of -1 means no week is selected; any other value means a constellation button
		// was pressed.
		if (UIConstellationDungeon.iSelectWeek != -1) // 별 버튼을 눌렀다
        {
            // 탭할 수 없는 곳은 다시 연결해준다.
            Deactive();
			Singleton<TutorialManager>.instance.OnClick_Touch(this, 1);
            enabled = false;
            return;
        }
    }
}
