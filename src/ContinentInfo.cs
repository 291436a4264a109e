/*
 * Groups the ResMap rows of one continent by their decrypted Difficulty, and keeps at most one map
 * for each decrypted Index inside each difficulty list.
 */
using System;
using System.Collections.Generic;

public class ContinentInfo
{
    public int index;
    public Dictionary<int, List<ResMap>> mapInfoByDifficulty;

    public ContinentInfo (int i)
    {
        index = i;
        mapInfoByDifficulty = new Dictionary<int, List<ResMap>>();
    }

    public void AddMap(ResMap rm) 
    {
        // Creates the difficulty's list on first use, then scans it for a duplicate Index. For
        // example, adding maps 101, 102 and then 101 again at difficulty 1 leaves [101, 102].
        if (mapInfoByDifficulty.ContainsKey(rm.Difficulty) == false)
        {
            mapInfoByDifficulty.Add(rm.Difficulty, new List<ResMap>());
        }

        for (int i = 0; i < mapInfoByDifficulty[rm.Difficulty].Count; ++i) 
        {
            if( mapInfoByDifficulty[rm.Difficulty][i].Index == rm.Index )
                return;
        }

        mapInfoByDifficulty[rm.Difficulty].Add(rm);
    }

    public List<ResMap> GetListByDifficulty(int iDifficulty)
    {
        // Throws KeyNotFoundException when no map of that difficulty was added.
        return mapInfoByDifficulty[iDifficulty];
    }
}
