/*
 * Keeps one lazily created holder for an ICalculateGame object built from an assembly loaded out
 * of raw bytes. Setting bytes loads the assembly, stores its manifest module's ModuleVersionId in
 * the static lastest, and creates the type named by VersionChecker. Clear drops the holder, but
 * lastest keeps its value.
 */
using UnityEngine;
using System.Reflection;

public class CalculateGameManager
{
    static CalculateGameManager Instance;
    private ICalculateGame iCalculateGame = null;

    private byte[] Bytes;
    public byte[] bytes
    { get { return Bytes; } set { Bytes = value; Assembly assembly = Assembly.Load(Bytes);  Lastest = assembly.ManifestModule.ModuleVersionId; iCalculateGame = (ICalculateGame)assembly.CreateInstance(Singleton<VersionChecker>.instance.className); } }

    int iCount = 0;
    public int count { set { iCount = value; } get { return iCount; } }

    static  System.Guid Lastest = System.Guid.Empty;
    public static System.Guid lastest { get { return Lastest; } }
    public static void Clear()
    {
        Instance = null;
    }

    public static CalculateGameManager instance
    {
        get
        {
            if (Instance == null)
            {
                Instance = new CalculateGameManager();
            }
            return Instance;
        }
    }

    public ICalculateGame GetCalculateGame()
    {
        return iCalculateGame;
    }
}
