using UnityEngine;

/// <summary>
/// Base of a component the scene holds once; Instance is that one object.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so a new scene's object is found again.
			if (m_instance == null)
			{
				m_instance = FindObjectOfType<T>();
			}
			return m_instance;
		}
	}
}
