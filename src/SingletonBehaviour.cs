using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    /// <summary>
    /// The scene's T, found again when there is none yet or the one found was destroyed.
    /// </summary>
    public static T instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(T)) as T;
            return _instance;
        }
    }
}
