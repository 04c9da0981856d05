/*
 * FadeOut snapshots the Image color; Update then advances timer and, after one second, lerps to
 * clear over the next second, so timer 1.5 gives halfway.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeltaNor
{
    public class FadeOutBack : MonoBehaviour
    {
        private bool fadeOut;
        private Color initColor;
        public Image back;
        public float timer;

        public void FadeOut()
        {
            initColor = back.color;
            fadeOut = true;
        }

        void Update()
        {
            if (fadeOut)
            {
                // Once the color reaches clear, the count stops.
                if (back.color != Color.clear)
                {
                    timer += Time.deltaTime;
                }
                if (timer > 1f)
                {
                    back.color = Color.Lerp(initColor, Color.clear, (timer - 1f) / 1f);
                }
            }
        }
    }
}
