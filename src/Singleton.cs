using UnityEngine;

/// <summary>
/// One live component of type T: found in the scene or created on a new GameObject when first asked for.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T s_Instance;

	public static T instance
	{
		get
		{
			if (s_Instance == null)
			{
				T found = Object.FindObjectOfType(typeof(T)) as T;
				if (found == null)
					found = new GameObject(typeof(T).Name).AddComponent<T>();
				s_Instance = found;
				Singleton<T> single = found as Singleton<T>;
				if (single != null)
					single.Init();
			}
			return s_Instance;
		}
	}

	public virtual void Init()
	{
	}

	protected virtual void Awake()
	{
		if (s_Instance == null)
			s_Instance = this as T;
		else if (s_Instance != this)
			Destroy(this);
	}

	protected virtual void OnDestroy()
	{
		if (s_Instance == this)
			s_Instance = null;
	}
}

/// <summary>
/// One plain (non-component) object of type T, made on first use.
/// </summary>
public class SingletonTemplate<T> where T : class, new()
{
	static T s_Instance;

	public static T Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new T();
			return s_Instance;
		}
	}

	public static void DestroyInstance()
	{
		s_Instance = null;
	}
}
