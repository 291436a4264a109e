/*
 * Runs a tutorial step that highlights one continent on the world map. Active picks the item by
 * the index in sub_info, covers it with a highlight panel, hooks a click handler onto its select
 * button and scrolls the map to it. The click handler unhooks and releases everything through
 * Deactive, then reports completion. If the index is beyond the item list, the whole tutorial is
 * closed instead.
 */
using UnityEngine;

public class TutorialObject_Continent : TutorialObject
{
    [SerializeField]
    private UIWorldMap worldMap;
    private UIWorldMapItem Continent;

	void Awake()
	{
		if( TutorialManager.isTutorial == false && TutorialManager.isScenario == false )
		{
			enabled = false;
		}
	}

    EventDelegate onclick_callback;

	public override GameObject Active(string sub_info)
	{
        int idx = 0; 
        // A sub_info that is not a number leaves idx at 0, so the first continent is used.
        int.TryParse(sub_info, out idx);

        // Index가 없으면 그냥 닫아야한다.
        if( worldMap.ListWorldMapItem.Count <= idx )
        {
            Singleton<TutorialManager>.instance.CloseTutorial( false );
            return null;
        }
		
        // Remembered so Deactive can remove the click handler and release the panel on the same
        // item.
        Continent = worldMap.ListWorldMapItem[idx];

        // 5. Panel을 덮어씌워준다.
        CreatePanel( Continent.cachedGameObject );

        // 강조되는 객체도 클릭을 할 수 있도록 한다.
        SavedOnClick = true;
        Singleton<TutorialManager>.instance.Blocker.shadow.alpha = 0.7f;

        // The delegate is created once and reused, so Deactive can remove exactly the instance
        // that was added to the button.
        if( onclick_callback == null )
        {
            onclick_callback = new EventDelegate(OnClick_Continent);
        }

        // Panel에 이벤트에 연결해준다.
		Continent.BtSelect.onClick.Add(onclick_callback);

        // Scrolls the map so the highlighted continent is on screen.
        worldMap.AutoScroll( Continent.cachedTransform.position );

        return Continent.cachedGameObject;
	}

	/// <summary>
	/// m_goPanel을 Depth를 돌려주고 GameObject를 삭제한다.
	/// </summary>
	public override void Deactive()
	{
        // Safe to call before Active or twice, because it only touches the continent while one is
        // stored.
        if( Continent != null )
		{
            if( onclick_callback != null )
            {
                Continent.BtSelect.onClick.Remove(onclick_callback);
            }
            ReleasePanel( Continent.cachedGameObject );
		}

        Continent = null;
        SavedOnClick = false;
	}
	
	void OnClick_Continent()
	{
        // Clicks outside a tutorial or scenario, or before the step is armed, do nothing.
        if (TutorialManager.isTutorial == false && TutorialManager.isScenario == false)
        {
            return;
        }

        if (SavedOnClick == false)
        {
            return;
        }

		Deactive();
        Singleton<TutorialManager>.instance.OnClick_Touch( this , 1 );
        enabled = false;
	}
}
