/*
 * Once on start, also in the editor, moves the first child's RectTransform to anchored position
 * zero.
 */
using UnityEngine;

namespace VeltaNor
{
    [ExecuteInEditMode]
    public class EndButtonManager : MonoBehaviour
    {
        private RectTransform buttonText;

        void Start()
        {
            buttonText = transform.GetChild(0).GetComponent<RectTransform>();
            buttonText.anchoredPosition = Vector4.zero;
        }

        void Update()
        {
        }
    }
}
