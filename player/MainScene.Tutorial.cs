using UnityEngine;

namespace Player
{
    // The Main scene's tutorial screen: the character, the cross, the balloon and the scrolling camera.
    public static partial class MainScene
    {
        static void Tutorial(TutorialScreen tutorial)
        {
            tutorial.gameObject.SetActive(false);
        }
    }
}
