using UnityEngine;

/// <summary>
/// 아이템 정보
/// </summary>
public class ItemInfo
{
    public static class StringKey
    {
        public static readonly string Index		= "II_Index";
    }
	
	/// <summary>
	/// The resource index is kept encrypted, while the uid below stays a plain long.
	/// </summary>
	protected CryptoBigDoubleWithString Index		= new CryptoBigDoubleWithString(StringKey.Index);
    // UID는  long, int를 처리일 경우 조작은 문제는 없으나, 로직적으로 중복될 위험이 매우 높다.  
    // 별다른 크립토 처리가 필요할것 같지는 않으나 정히 처리가 필요하다면 넣어주도록 하자.
    public long		uid;            
    public ResItem  resItem;
	public int		iSub_Value;		// 에인션트 세트일 때 사용

    public ItemInfo(long InUID, int iResIndex)
    {
        uid     = InUID;
        // Index must be set before resItem is looked up, and both properties depend on that lookup
        // having found an item.
        index   = iResIndex;

        resItem = ResourceManager.instance.GetResItem(iResIndex);
    }

    public int index { get { return (int)Index.value; } set { Index.value = value; } }

    public virtual string name { get { return resItem.Name; } }
    public string iconName      { get { return resItem.IconName; } }
}
