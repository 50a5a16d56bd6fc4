/*
 * Lazily finds and caches the one object of type T for subclasses, searching inactive objects too.
 * If more than one exists, it logs an error and the names of the active ones, then still returns
 * the first found.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static readonly object _lock = new object();

    protected static T Instance
    {
        get
        {
            lock (_lock)
            {
                // A destroyed instance compares equal to null under Unity's rules, so a later
                // access looks it up again.
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T), true);

                    if (FindObjectsOfType(typeof(T), true).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong  - there should never be more than 1 singleton!");
                        for (int i = 0; i < FindObjectsOfType(typeof(T)).Length; i++)
                        {
                            Debug.Log(FindObjectsOfType(typeof(T))[i].name);
                        }

                        return _instance;
                    }
                }

                return _instance;
            }
        }
    }
}
