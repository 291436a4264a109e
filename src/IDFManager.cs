/*
 * Keeps one lazily created holder. Setting bytes loads an assembly from them and creates the fixed
 * class name as the IDF object. Clear drops the holder, so the next access builds an empty one.
 */
using UnityEngine;
using System.Reflection;

public class IDFManager
{
    const string name = "PostDF"; //클래스 이름 고정
    static IDFManager Instance;
    public IDF iDF = null;

    private byte[] Bytes;
    public byte[] bytes
    { get { return Bytes; } set { Bytes = value; Assembly assembly = Assembly.Load(Bytes); iDF = (IDF)assembly.CreateInstance(name); } }

    public static void Clear()
    {
        Instance = null;
    }

    public static IDFManager instance
    {
        get
        {
            if (Instance == null)
            {
                Instance = new IDFManager();
            }
            return Instance;
        }
    }
}
