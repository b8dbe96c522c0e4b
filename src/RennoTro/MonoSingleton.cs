using UnityEngine;

namespace RennoTro
{
/// <summary>
/// MonoBehaviour専用のシングルトンです。
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	static T m_Instance;
    static bool m_shoutDown = false;

    /// <summary>
    /// 実体を返します。
    /// </summary>
    public static T instance
    {
        get
        {
            // After application quit the getter returns null instead of creating new objects
            // during teardown.
            if (m_Instance == null && !m_shoutDown)
            {
                GameObject obj = GameObject.Find("Singleton");
                if (obj == null)
                {
                    obj = new GameObject("Singleton");
                    // The "Singleton" root survives scene loads.
                    GameObject.DontDestroyOnLoad(obj);
                }

                // An existing T in the scene is reused before a new GameObject is created for it.
                m_Instance = FindObjectOfType(typeof(T)) as T;
                if (m_Instance == null)
                {
                    m_Instance = new GameObject(typeof(T).ToString(), typeof(T)).GetComponent<T>();
					
                }
                
                Radical.SetParent(m_Instance.transform, obj);

            }
            return m_Instance;
        }
    }

    private void Awake()
    {
        // Only the first instance claims the slot and runs Init. A T that the getter found before
        // its own Awake already holds the slot and runs Init here.
        if (m_Instance == null || m_Instance == this)
        {
            m_Instance = this as T; 
            m_Instance.Init();
        }
    }

    public virtual void Init() { }
    public virtual void Quit() { }

	void OnApplicationQuit()
    {
		Quit ();
        m_shoutDown = true;
        m_Instance = null;
    }

}
}
