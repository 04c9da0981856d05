using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    // The frame every location scene shares: its camera, audio, event system and GameScreen on a canvas.
    public static class Location
    {
        public static T Build<T>(string analyticsGameName) where T : GameScreen
        {
            Camera camera = Player.Build.Camera("Main Camera", new Vector3(0f, 1f, -10f), true);
            Player.Build.Add<EventSystem>("EventSystem");
            Player.Build.Add<AudioController>("AudioController");
            RectTransform rect = Player.Build.Stretch(typeof(T).Name, Player.Build.Canvas("Canvas").transform);
            var screen = rect.gameObject.AddComponent<T>();
            screen.canvasGroup = rect.gameObject.AddComponent<CanvasGroup>();
            screen.mainCamera = camera;
            screen.analyticsGameName = analyticsGameName;
            return Player.Build.Fill(screen, 3);
        }
    }
}
