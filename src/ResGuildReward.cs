using System;

/// <summary>
/// A guild heart reward: what it gives (Category), its heart cost and the items it shows.
/// </summary>
[Serializable]
public class ResGuildReward
{
    public enum eRewardType
    {
        None,
        Gold,
        Crystal,
        Item,
        Giganticboss
    }

    public eRewardType Category;
    public int Cost;
    public int[] DisplayItemIndexs;
}
