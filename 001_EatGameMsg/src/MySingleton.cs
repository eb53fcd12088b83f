using UnityEngine;

/// <summary>
/// MonoBehaviour单例: the instance is the component of type T that woke last, or the one found in the scene.
/// A subclass of another type (FPSAndPingRecord : MySingleton&lt;BattleMain&gt;) leaves T's instance alone.
/// </summary>
public class MySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T instance
    {
        get
        {
            // Only looked up when no instance ever woke; a destroyed one stays until the next wakes.
            if ((object)m_instance == null)
            {
                m_instance = FindObjectOfType<T>();
            }
            return m_instance;
        }
    }

    protected virtual void Awake()
    {
        if (this is T)
        {
            m_instance = this as T;
        }
    }
}
