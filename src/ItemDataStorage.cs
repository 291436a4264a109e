/*
 * Unity component that holds the item tables as public arrays. Each setter drops the old array and
 * fills a new one of the list's size, so earlier contents are fully replaced. The arrays share the
 * row objects with the passed lists rather than cloning them.
 */
#region USING
using UnityEngine;
using System.Collections.Generic;
#endregion // USING

public class ItemDataStorage : MonoBehaviour 
{
	public ResItem[] data;
    public ResSelectOption[] SelectOptionData;
    public ResLotteryBoxData[] lotteryBoxData;
    public ResLotteryGroupData[] lotteryGroupData;
    public ResItemCombine[] itemCombineData;
	public ResHeroExpDrug heroExpDrug;
	
	public void SetData(List<ResItem> inData)
	{
		data = null;
		data = new ResItem[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			data[i] = inData[i];
		}
	}

    public void SetSOData(List<ResSelectOption> inData)
    {
        SelectOptionData = null;
        SelectOptionData = new ResSelectOption[inData.Count];
        for (int i = 0; i < inData.Count; i++)
        {
            SelectOptionData[i] = inData[i];
        }
    }

    /// <summary>
    /// The box and group arrays are always replaced together, so one call must carry both tables.
    /// </summary>
    public void SetLotteryData(List<ResLotteryBoxData> inBox, List<ResLotteryGroupData> inGroup)
    {
        lotteryBoxData = null;
        lotteryGroupData = null;
        lotteryBoxData = new ResLotteryBoxData[inBox.Count];
        lotteryGroupData = new ResLotteryGroupData[inGroup.Count];
        for (int i = 0; i < inBox.Count; i++)
        {
            lotteryBoxData[i] = inBox[i];
        }
        for (int i = 0; i < inGroup.Count; i++)
        {
            lotteryGroupData[i] = inGroup[i];
        }
    }

    public void SetItemCombineData(List<ResItemCombine> inData)
    {
        itemCombineData = null;
        itemCombineData = new ResItemCombine[inData.Count];
        for (int i = 0; i < inData.Count; i++)
        {
            itemCombineData[i] = inData[i];
        }
    }

	/// <summary>
	/// The stored value ends up being inData itself.
	/// </summary>
	public void SetHeroExpDrug(ResHeroExpDrug inData)
	{
		heroExpDrug = null;
		heroExpDrug = new ResHeroExpDrug();
		heroExpDrug = inData;
	}

	public int GetNum()
	{
		// Counts only ResItem rows. The data array must already be filled by SetData or by
		// serialization, because a null array throws here.
		return data.Length;
	}
}
