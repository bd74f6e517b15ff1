using UnityEngine;

/// <summary>
/// One live T: Instance finds it, or makes a GameObject named GetSingletonName() holding one. It is kept
/// across scene loads.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
                if (s_instance == null)
                {
                    GameObject holder = new GameObject();
                    s_instance = holder.AddComponent<T>();
                    holder.name = s_instance.GetSingletonName();
                }
                DontDestroyOnLoad(s_instance.gameObject);
            }
            return s_instance;
        }
    }

    protected virtual string GetSingletonName()
    {
        return typeof(T).Name;
    }
}
