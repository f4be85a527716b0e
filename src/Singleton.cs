using UnityEngine;

/// <summary>
/// Looks for an existing instance, again once that one is destroyed. If none is found, it creates one
/// that survives scene loads.
/// If more than one exists, the first found is returned and no new one is made.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static bool _bCreateSingleton = false;

	private static object _lock = new object();

	public static T Instance
	{
		get
		{
			lock (_lock)
			{
				// _bCreateSingleton stops a second search while one runs; once the instance found is
				// destroyed (as a scene-placed one is on a scene change), the next call searches again.
				if ((object)_instance != null && _instance == null)
				{
					_bCreateSingleton = false;
				}
				if (_instance == null && !_bCreateSingleton)
				{
					_bCreateSingleton = true;
					_instance = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
					if (UnityEngine.Object.FindObjectsOfType(typeof(T)).Length > 1)
					{
						return _instance;
					}
					if (_instance == null)
					{
						GameObject gameObject = new GameObject();
						_instance = gameObject.AddComponent<T>();
						gameObject.name = "(singleton) " + typeof(T).ToString();
						UnityEngine.Object.DontDestroyOnLoad(gameObject);
					}
				}
				return _instance;
			}
		}
	}
}
