using UnityEngine;

/// <summary>
/// 单例模式对象
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    protected static T m_Instance;

    protected MonoSingleton()
    { 
    }

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // When nothing has registered yet, this searches the scene, so Instance returns
                // null if no T exists.
                m_Instance = FindObjectOfType(typeof(T)) as T;
            }

            return m_Instance;
        }
    }

    public virtual void Awake()
    { 
        // Only the first Awake claims the instance and calls Init; later copies are not
        // registered. An instance already found by a scene search is this one, and still inits.
        if(m_Instance == null || m_Instance == this)
        {
            m_Instance = this as T;

            m_Instance.Init();
        }
    }



    public virtual void Init()
    { 
    }

    /// <summary>
    /// 程序结束时
    /// </summary>
    private void OnApplicationQuit()
    {
        m_Instance = null;
    }
}
