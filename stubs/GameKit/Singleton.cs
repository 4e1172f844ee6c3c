// Stand-in for Stan's Assets (SA.Common.Pattern): Singleton<T>, a MonoBehaviour made on first use.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _Instance;

        public static T Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = FindObjectOfType<T>();
                    if (_Instance == null)
                    {
                        _Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                        DontDestroyOnLoad(_Instance.gameObject);
                    }
                }
                return _Instance;
            }
        }

        public static bool HasInstance { get { return _Instance != null; } }
    }
}
