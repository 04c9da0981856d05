/*
 * Fades a page's images and TextMeshPro texts in and out by alpha while keeping their RGB. Awake
 * makes them all transparent. FadeIn and FadeOut reset the shared timer and raise a flag, and
 * Update advances that timer by frame time and writes the alpha each frame until its fade ends. A
 * fade-out takes one second and ends by deactivating the object; a fade-in waits half a second,
 * then takes one second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VeltaNor
{
    public class FadeOutPage : MonoBehaviour
    {
        /// <summary>
        /// Both flags read the same timer, so each fade's length counts from the latest FadeIn or
        /// FadeOut call.
        /// </summary>
        private bool fadeOut;
        private bool fadeIn;
        public bool isFirstPage;
        public Color fadeColor;
        public float timer;

        public Image[] graphics;
        public TextMeshProUGUI[] text;

        private void Awake()
        {
            // Null entries in either array are skipped here and in every fade step.
            for(int i = 0; i < graphics.Length; i++)
            {
                if(graphics[i] != null)
                {
                    graphics[i].color = new Color(graphics[i].color.r, graphics[i].color.g, graphics[i].color.b, 0.0f);
                }
            }

            for(int i = 0; i < text.Length; i++)
            {
                if (text[i] != null)
                {
                    text[i].color = new Color(text[i].color.r, text[i].color.g, text[i].color.b, 0.0f);
                }
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // Only the first page starts visible by itself; other pages stay transparent until
            // something calls FadeIn.
            if (isFirstPage)
            {
                FadeIn();
            }
        }

        public void FadeIn()
        {
            timer = 0;
            fadeIn = true;
        }

        public void FadeOut()
        {
            timer = 0;
            fadeOut = true;
        }

        void Update()
        {
            if (fadeOut)
            {
                timer += Time.deltaTime;

                // Deactivating stops further Update calls, so the alpha written on this frame is
                // the last one. The flag is cleared so a later FadeIn shows the page again.
                if (timer >= 1.0f)
                {
                    fadeOut = false;
                    gameObject.SetActive(false);
                }

                for (int i = 0; i < graphics.Length; i++)
                {
                    if (graphics[i] != null)
                    {
                        // Lerp clamps its ratio, so at timer 0.25 the alpha is 0.75, and on the
                        // frame past 1.0 it is exactly 0.
                        graphics[i].color = new Color(graphics[i].color.r, graphics[i].color.g, graphics[i].color.b, Mathf.Lerp(1, 0, timer / 1.0f));
                    }
                }

                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] != null)
                    {
                        text[i].color = new Color(text[i].color.r, text[i].color.g, text[i].color.b, Mathf.Lerp(1, 0, timer / 1.0f));
                    }
                }
            }

            if (fadeIn)
            {
                timer += Time.deltaTime;

                // The first 0.5 s is a delay. At a timer of 1.0 the alpha is Lerp(0, 1, 0.5) =
                // 0.5, and it reaches 1 at 1.5, written on the fade's last frame.
                if (timer > 0.5f)
                {
                    for (int i = 0; i < graphics.Length; i++)
                    {
                        if (graphics[i] != null)
                        {
                            graphics[i].color = new Color(graphics[i].color.r, graphics[i].color.g, graphics[i].color.b, Mathf.Lerp(0, 1, (timer - 0.5f) / 1.0f));
                        }
                    }
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (text[i] != null)
                        {
                            text[i].color = new Color(text[i].color.r, text[i].color.g, text[i].color.b, Mathf.Lerp(0, 1, (timer - 0.5f) / 1.0f));
                        }
                    }
                }

                if (timer >= 1.5f)
                {
                    timer = 0;
                    fadeIn = false;
                }
            }
        }
    }
}
