/*
 * Builds the level-select screen's map in the Main scene as its own hidden world. The map has a
 * camera rig, one clickable entry per map name spaced along x, and a carousel that snaps the
 * camera between those entries. It also creates the balloon, the cinema characters and the rocket
 * parts the screen shows, and leaves the screen inactive until something shows it.
 */
using UnityEngine;

namespace Player
{
    // The Main scene's level-select map: the carousel camera, the entries and their level buttons.
    public static partial class MainScene
    {
        // The map's entries from left to right; the balloon at entry 0 replays the tutorial.
        public static readonly string[] MapEntries = { "Tutorial", "Football", "Party", "Cinema", "Performance", "Rocket", "Science", "Ship" };
        /// <summary>
        /// With 8 entries, this spacing puts them at x 0, 8, …, 56, and the carousel's snap
        /// positions use the same values.
        /// </summary>
        public const float MapEntrySpacing = 8f;

        static void LevelSelect(LevelSelectScreen levelSelect)
        {
            Player.Build.Button("Back Button", levelSelect.transform, new Vector2(-860f, 440f), levelSelect.BackButtonPressed, 150f, 150f);
            Player.Build.Button("Settings Button", levelSelect.transform, new Vector2(860f, 440f), levelSelect.SettingsButtonPressed, 150f, 150f);

            // The map is a world of its own, shown only while the screen is; its camera moves along x on a rig.
            GameObject map = Player.Build.Go("Map");
            // The map starts inactive and is given to the screen, which shows it along with
            // itself.
            map.SetActive(false);
            levelSelect.map = map;
            Transform rig = Player.Build.Go("Camera Rig", map.transform).transform;
            rig.localPosition = new Vector3(0f, 1f, -10f);
            Camera camera = Player.Build.Camera("Map Camera", rig.position, false, rig);
            // Depth 1 draws this camera after cameras of depth 0, over the main view.
            camera.depth = 1;

            var snapPositions = new float[MapEntries.Length];
            var entries = new GameObject[MapEntries.Length];
            for (int i = 0; i < MapEntries.Length; i++)
            {
                snapPositions[i] = i * MapEntrySpacing;
                var button = Player.Build.Go(MapEntries[i], map.transform, typeof(BoxCollider)).AddComponent<LevelButton>();
                button.transform.localPosition = new Vector3(i * MapEntrySpacing, 0f, 0f);
                // Each entry's 6 x 6 collider is what a click hits. levelName is the map name,
                // e.g. "Football" for entry 1.
                button.GetComponent<BoxCollider>().size = new Vector3(6f, 6f, 1f);
                button.levelSelectScreen = levelSelect;
                button.parentCamera = camera;
                button.levelName = MapEntries[i];
                entries[i] = button.gameObject;
            }
            // Added after the buttons so that they update first: a drag's release re-enables them only after their update.
            var carousel = map.AddComponent<MapCarousel>();
            carousel.parentCamera = camera;
            carousel.snapPositions = snapPositions;
            carousel.entries = entries;
            levelSelect.carousel = carousel;

            // The hand sits at z -1, just in front of the entries' plane, nearer the camera.
            levelSelect.handHelper = Hand("Hand Helper", map.transform, new Vector3(0f, 0f, -1f));
            levelSelect.hotAirBalloon = Player.Build.Go("Map Balloon", map.transform).transform;
            levelSelect.hotAirBalloonOscillator = Player.Build.Add<ShipOscillation>("Balloon Oscillation", levelSelect.hotAirBalloon);
            levelSelect.hotAirBalloonOscillator.moveAmountY = 0.2f;
            levelSelect.hotAirBalloonOscillator.moveSpeedY = 1f;
            levelSelect.balloonHappoPrefabController = HappoModel("Balloon Happo", levelSelect.hotAirBalloonOscillator.transform, HappoType.Bash);

            // Entries are found by name in MapEntries, so renaming a map entry also changes these
            // lookups.
            Transform cinema = carousel.entries[System.Array.IndexOf(MapEntries, "Cinema")].transform;
            // One cinema model for every HappoType but one; all of them start as Bash.
            levelSelect.cinemaHappoPrefabControllers = new HappoPrefabController[System.Enum.GetValues(typeof(HappoType)).Length - 1];
            for (int i = 0; i < levelSelect.cinemaHappoPrefabControllers.Length; i++)
            {
                levelSelect.cinemaHappoPrefabControllers[i] = HappoModel("Cinema Happo " + i, cinema, HappoType.Bash);
            }
            Transform rocket = carousel.entries[System.Array.IndexOf(MapEntries, "Rocket")].transform;
            // One renderer per part, in the order Cone, Door, Fin, Body; the array is sized to
            // match the four names.
            levelSelect.rocketMeshRenderers = new MeshRenderer[4];
            string[] parts = { "Cone", "Door", "Fin", "Body" };
            for (int i = 0; i < parts.Length; i++)
            {
                levelSelect.rocketMeshRenderers[i] = Player.Build.Add<MeshRenderer>("Rocket " + parts[i], rocket);
            }
            // Built hidden; the screen is shown later.
            levelSelect.gameObject.SetActive(false);
        }
    }
}
