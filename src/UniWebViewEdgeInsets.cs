/*
 * Holds four integer inset margins with value equality: Equals compares each field, and == and !=
 * route through object.Equals, which handles null operands.
 */
using System;
using UnityEngine;


[Serializable]
public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;


    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }

    public override int GetHashCode()
    {
        // Hashing the sum gives (1,2,3,4) and (4,3,2,1) the same hash, while Equals still tells
        // them apart.
        return (top + left + bottom + right).GetHashCode();
    }

    public override bool Equals(object obj)
    {
        // The exact type check means a subclass instance never equals a base instance.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        UniWebViewEdgeInsets inset = obj as UniWebViewEdgeInsets;
        return this.top == inset.top && this.left == inset.left &&
            this.bottom == inset.bottom && this.right == inset.right;
    }

    public static bool operator == (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
    {
        // object.Equals is true for two nulls and false for one, and otherwise calls Equals.
        return object.Equals(inset1, inset2);
    }

    public static bool operator != (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
    {
        return !object.Equals(inset1, inset2);
    }
}
