/*
 * Displays one summon-point reward row and passes its click up to the popup. SetData fills the
 * icon, name, description and cost label from the item resource, and OnClick_Summon sends the
 * stored entry up the hierarchy to a DoSummon receiver.
 */
using UnityEngine;

public class SummonPointItem : MonoBehaviour 
{
    static readonly string prefab_SummonPointItem = "SummonPointItem";
    public static Object GetPrefab_SummonPointItem ()
    {
        return ResourceManager.LoadData<Object>(AssetBundleNames.UIShopSummon, prefab_SummonPointItem, ResourceManager.StringKeys.ext);
    }

    private ResSummonPoint SummonPoint = null;

    [SerializeField]
    UISprite SpIcon;

    [SerializeField]
    UILabel LbName;

    [SerializeField]
    UILabel LbDesc;

    [SerializeField]
    UIButton BtSummon;
    [SerializeField]
    UILabel LbButton;

    public void SetData(ResSummonPoint mSummonPoint)
    {
        SummonPoint = mSummonPoint;

        ResItem resitem = Singleton<ResourceManager>.instance.GetResItem(mSummonPoint.itemIndex);

        SpIcon.spriteName = resitem.IconName;
        LbName.text = resitem.Name;
        LbDesc.text = Utility.Game.GetItemDescript(mSummonPoint.itemIndex);
        // The shared builder is not cleared before appending, so it must be empty on entry; it is
        // emptied again once the label is set.
        Utility.Game.sharedSB.AppendFormat(Localization.Get("SummonPointButton"), mSummonPoint.summonPoint);
        LbButton.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;
    }

    public void OnClick_Summon()
    {
        // RequireReceiver makes Unity log an error if no object up the hierarchy has a DoSummon
        // method.
        SendMessageUpwards("DoSummon", SummonPoint, SendMessageOptions.RequireReceiver);
    }
}
