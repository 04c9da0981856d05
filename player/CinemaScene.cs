using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    // The Cinema scene.
    public static class CinemaScene
    {
        public static void Build()
        {
            Player.Build.Camera("Main Camera", new Vector3(0f, 1f, -10f), true);
            Player.Build.Add<EventSystem>("EventSystem");
            Player.Build.Add<AudioController>("AudioController");
            Player.Build.Fill(Player.Build.Add<CinemaScreen>("CinemaScreen"), 2);
        }
    }
}
