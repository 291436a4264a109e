/*
 * Plain serializable row that pairs a reset count with its price and consume type.
 */
using System;

[Serializable]
public class ResConstellResetPrice
{
    public int               resetCount;
    public int               price;
    public eConsumeType      consumeType;
}
