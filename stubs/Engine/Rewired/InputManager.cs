// Stand-in for Rewired's InputManager component (the "Rewired Input Manager" object of a scene). The real one
// holds the action and controller maps and keeps one instance alive; here the maps are the text player's
// held inputs, so it only keeps the first instance, as Rewired does.
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
        static InputManager instance;
        public bool dontDestroyOnLoad = true;

        void Awake()
        {
            if (instance != null && instance != this) { Destroy(gameObject); return; }
            instance = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
        }
        void OnDestroy() { if (instance == this) instance = null; }
    }
}
