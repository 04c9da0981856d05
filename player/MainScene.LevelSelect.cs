using UnityEngine;

namespace Player
{
    // The Main scene's level-select map: the carousel camera, the entries and their level buttons.
    public static partial class MainScene
    {
        static void LevelSelect(LevelSelectScreen levelSelect)
        {
            levelSelect.gameObject.SetActive(false);
        }
    }
}
