/*
 * Holds an array of SGuildWarBot values as a serialized field on a Unity component, with no logic.
 */
using UnityEngine;

public class GuildWarDataStorage : MonoBehaviour 
{
    public SGuildWarBot[]	GuildWarBots;
}
