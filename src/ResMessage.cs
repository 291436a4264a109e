using System;
using UnityEngine;
using Utility;

/// <summary>
/// Mail message template, with all fields stored plain.
/// </summary>
[Serializable]
public class ResMessage
{
    [SerializeField]
    public int iCategory;
    
    // No encryption for these variables
    public string MessageBodyKey;

    public int iItemIndex;
    public eBodyType eMessageBodyType;
    public eIconType eSenderIcon;

    /// <summary>
    /// Values follow declaration order, from ServerMessage = 0 to None = 4, so new entries go at
    /// the end.
    /// </summary>
    public enum eBodyType
    {
        ServerMessage = 0,
        ItemName,
        SubValue,
        SenderName,
        None            // prerequisite message, body text will be appended after title
    }

    /// <summary>
    /// Values count up from SenderHero = 0 in declaration order.
    /// </summary>
    public enum eIconType
    {
        SenderHero = 0,
        SenderGuildMark,
        SystemMark
    }

    public string strMessageBody {
        get { return Localization.Get(MessageBodyKey); }
    }
}
