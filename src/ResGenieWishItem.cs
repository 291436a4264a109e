using System;

/// <summary>
/// An item the wish research can grant, with its count and cost.
/// </summary>
[Serializable]
public class ResGenieWishItem
{
    public int Index;
    public int ItemIndex;
    public int Count;
    public int Price;
}
