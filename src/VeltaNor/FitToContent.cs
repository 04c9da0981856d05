/*
 * Sets a panel's height to the summed heights of its active content rects, plus offset for each
 * one. Inactive entries are removed from the list, so reactivating them later does not bring them
 * back into the sum. Nothing happens while Camera.main is null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeltaNor
{
    public class FitToContent : MonoBehaviour
    {
        public int offset;
        public RectTransform panel;
        public List<RectTransform> content = new List<RectTransform>();

        public void UpdateContent()
        {
            if (Camera.main != null)
            {

                float newSize = 0;

                for (int i = 0; i < content.Count; i++)
                {
                    content[i].pivot = new Vector2(content[i].pivot.x, 1);

                    if (content[i].gameObject.activeSelf)
                    {
                        if (i > 0)
                        {
                            // For example, active heights 100 and 50 with offset 10 give 110 + 60
                            // = 170.
                            newSize += content[i].rect.height + offset;
                        }
                        else
                        {
                            newSize = content[i].rect.height + offset;
                        }
                    }
                    else
                    {
                        content.RemoveAt(i);
                        i--;
                    }
                }

                panel.sizeDelta = new Vector2(panel.sizeDelta.x, newSize);
            }
        }
        
        void Update()
        {
        }
    }
}
