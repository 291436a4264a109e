/*
 * Shows one mission group tab. Set fills the title and toggles the clock, red dot and new markers
 * from the group's time limit, rewardable missions and new flag. OnClick reports dataIndex to
 * onClick, and the owner uses it to pick the tab. IsSelected swaps the frame sprite between the
 * selected and normal names.
 */
using UnityEngine;

public class UIMissionGroup : MonoBehaviour
{
    const string _selectedFrameName = "arena_13";
    const string _normalFrameName = "arena_12";

    bool _isSelected = false;

    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            // Setting the same value returns early and leaves the sprite untouched.
            if (value == _isSelected)
                return;
            _isSelected = value;

            spFrame.spriteName = _isSelected ? _selectedFrameName : _normalFrameName;
        }
    }

    public UISprite spFrame;
    public UILabel lbTitle;
    public GameObject clock;
    public GameObject redDot;
    public GameObject newMark;

    /// <summary>
    /// Set does not change this, so the owner assigns the index that onClick reports.
    /// </summary>
    public int dataIndex;
    public System.Action<int> onClick;


    public MissionInfo.MissionGroup missionGroup;

    public void Set(MissionInfo.MissionGroup missionGroup)
    {
        // A null group, or one without a resource, leaves the tab showing its previous data.
        if (missionGroup == null || missionGroup.resMissionGroup == null)
            return;

        this.missionGroup = missionGroup;
        _SetTitle();

        clock.SetActive(this.missionGroup.IsTimeLimited());
        // The red dot appears while at least one mission in the group can be rewarded.
        redDot.SetActive(this.missionGroup.HasRewardableMission());
        newMark.SetActive(this.missionGroup.isNew);
    }

    void _SetTitle()
    {
        lbTitle.text = missionGroup.resMissionGroup.group_name;
    }

    public void OnClick()
    {
        if (onClick != null)
            onClick(dataIndex);
    }

	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
}
