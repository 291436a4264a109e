/*
 * Holds the arena league and instructor tables on a Unity component. Each setter replaces its
 * array with a new one sized to the given list and copies the element references across in list
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

public class ArenaDataStorage : MonoBehaviour 
{
    public ResArenaLeague[]             ArenaLeague;
    public ResArenaInstructor[]         ArenaInstructor;

    public void SetArenaLeagueData( List<ResArenaLeague> InData )
    {
        ArenaLeague = null;
        // A null list throws at InData.Count, and by then the field was cleared on the line above.
        // An empty list leaves a zero-length array.
        ArenaLeague = new ResArenaLeague[InData.Count];

        for( int a=0; a<InData.Count; ++a )
        {
            ArenaLeague[a] = InData[a];
        }
    }

    public void SetArenaInstructorData(List<ResArenaInstructor> InData)
    {
        ArenaInstructor = null;
        ArenaInstructor = new ResArenaInstructor[InData.Count];

        for (int a = 0; a < InData.Count; ++a)
        {
            ArenaInstructor[a] = InData[a];
        }
    }
}
