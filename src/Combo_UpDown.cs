/*
 * Count stepper. The up and down buttons move Count between MinCount and MaxCount, where a
 * negative MaxCount means no upper limit. MAX jumps to AvailableMaxCount. Each change updates the
 * label, enables BtAction only for positive counts, and calls callback. OnEnable and Reset return
 * to MinCount without notifying.
 */
using UnityEngine;

public class Combo_UpDown : MonoBehaviour {


	[HideInInspector]
	public EmptyDelegate callback;

	public UIButton BtAction;
    public UILabel LbCount;
    public int MinCount = 1;
    public int MaxCount = -1;
	/// <summary>
	/// 사용가능 최대치..MaxCount 보다 작다.
	/// </summary>
    public int AvailableMaxCount = -1;

    int Count = 1;
    public int count
    {
        get
        {
            return Count;
        }
    }

    void OnEnable()
    {
        Count = MinCount;
        LbCount.text = Count.ToString();
    }

	public void ForceSetComboCount(int i)
	{
		// The value is not clamped to MinCount or MaxCount.
		Count = i;
		LbCount.text = Count.ToString();
		OnChanged();
	}

    public void OnClick_Up()
    {
        if ((MaxCount >= 0) && (MaxCount <= Count))
            return;

        Count += 1;
        LbCount.text = Count.ToString();
        OnChanged();
    }

    public void OnClick_Down()
    {
        if (Count <= MinCount)
            return;

        Count -= 1;
        LbCount.text = Count.ToString();
        OnChanged();
    }

    public void OnClick_MAX()
    {
        // Raises AvailableMaxCount itself when it is below MinCount; for example, -1 with MinCount
        // 1 becomes 1.
        if (AvailableMaxCount < MinCount)
        {
            AvailableMaxCount = MinCount;
        }

        Count = AvailableMaxCount;
        LbCount.text = Count.ToString();

        OnChanged();
    }

    public void Reset()
    {
        Count = MinCount;
        LbCount.text = Count.ToString();
    }

    void OnChanged()
    {
        if (BtAction != null)
        {
        	if(Count <= 0)
			{
				BtAction.isEnabled = false;
			}else{
				BtAction.isEnabled = true;
			}
        }

		if(callback != null)
			callback();
    }
}
