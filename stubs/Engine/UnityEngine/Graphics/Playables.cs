// Stand-in for the names of Unity's UnityEngine.Playables that the scripts import (no timeline is played).
namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1, Delayed = 2 }
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
}
