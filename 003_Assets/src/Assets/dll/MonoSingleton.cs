/*
 * Generic base that gives each MonoBehaviour subclass T one shared instance, found or created
 * lazily.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    private static object lockObject = new object();
    private static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
        {
            // After OnApplicationQuit, Instance returns null instead of creating a new object
            // during shutdown.
            if (applicationIsQuitting)
            {
                return null;
            }

            lock (lockObject)
            {
                if (instance == null)
                {
                    // An existing object of type T is reused; otherwise a new GameObject named
                    // after T is created and T is added to it.
                    instance = FindObjectOfType<T>();

                    if (instance == null)
                    {
                        GameObject singletonObject = new GameObject(typeof(T).Name);
                        instance = singletonObject.AddComponent<T>();
                    }
                }

                return instance;
            }
        }
    }

    protected virtual void Awake()
    {
        // Awake keeps the first instance and destroys the whole GameObject of any later duplicate.
        if (instance == null)
        {
            instance = this as T;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    protected virtual void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
