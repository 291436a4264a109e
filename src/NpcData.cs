/*
 * Stores NPC dialogue sets: each ResNpcMessage pairs an index with an ordered array of lines, and
 * each line resolves its speaker name and text through Localization.Get on every read.
 */
using UnityEngine;
using System;

[Serializable]
public class ResNpcMessage
{
    public int index;
    public NpcMessageData[] data;
}

[Serializable]
public class NpcMessageData
{
    public string npc_namekey;
    public string npc_name
    {
        get { return Localization.Get(npc_namekey); }
    }

    public bool is_right;
    public string npc_image;
    public string npc_image_right;

    public string messageKey;
    public string message
    {
        get { return Localization.Get(messageKey); }
    }
}

public class NpcDataStorage : MonoBehaviour
{
    public ResNpcMessage[] npcDatas;
}
