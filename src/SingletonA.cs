using System;
using System.Reflection;

public class SingletonA<T> where T : class
{
	private static object _lock = new object();

	private static volatile T _instance = default(T);

	public static T Instance
	{
		get
		{
			//	instance value is null, create instance
			if (_instance == null)
			{
				CreateInstance();
			}

			return _instance;
		}
	}

	/// <summary>
	/// T must have no public constructor, because GetConstructors lists only public ones. A private
	/// constructor is then invoked through reflection.
	/// </summary>
	private static void CreateInstance()
	{
		lock (_lock)
		{
			//	double check, in case other threads caused _instance to be initialized
			if (_instance == null)
			{
				Type type = typeof(T);
				if (type.GetConstructors().Length != 0)
				{
					throw new InvalidOperationException(string.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", type.Name));
				}

				_instance = (T)Activator.CreateInstance(type, nonPublic: true);
			}
		}
	}
}
