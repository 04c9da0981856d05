using UnityEngine;

namespace VeltaNor
{
    public class ResetRectTransform : MonoBehaviour
    {
        private RectTransform rectTransform;

        // Start is called before the first frame update
        void Start()
        {
            rectTransform = GetComponent<RectTransform>();
            // Snaps the object to its anchor once at start, and later moves are kept. The Vector4
            // converts to a Vector2.
            rectTransform.anchoredPosition = Vector4.zero;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
