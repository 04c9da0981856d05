/*
 * Stacks UI elements vertically, each under the one before with spacing pixels between, and sets
 * the container height to the stacked total. With useParentChildren the list is rebuilt from
 * contentParent's active children on every pass; otherwise the assigned list is used as it stands.
 * Update reruns UpdateElements every frame, so the layout follows size changes and shown or hidden
 * elements. GetInitialPos records a starting layout in initialPositions and initialContentSize,
 * and Awake sets the container height from the latter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeltaNor
{
    public class ElementPositioner : MonoBehaviour
    {
        public bool useParentChildren = true;
        public int spacing;
        public ElementPositioner positionerParent;
        public List<ElementPositioner> positionerChildren;
        public List<RectTransform> elements = new List<RectTransform>();
        public RectTransform container;
        public RectTransform contentParent;

        private int elementCount;
        private List<Vector2> initialPositions;
        private float initialContentSize;

        void Awake()
        {
            // Starts empty on each Awake; GetInitialPos appends to it.
            initialPositions = new List<Vector2>();
            // Only children whose own active flag is set are taken, in sibling order, so the stack
            // follows the hierarchy order.
            if (useParentChildren)
            {
                elements.Clear();
                for (int i = 0; i < contentParent.childCount; i++)
                {
                    if (contentParent.GetChild(i).gameObject.activeSelf)
                    {
                        elements.Add(contentParent.GetChild(i).GetComponent<RectTransform>());
                    }
                }
            }
            for (int i = 0; i < initialPositions.Count; i++)
            {
                elements[i].pivot = new Vector2(elements[i].pivot.x, 1f);
                if (elements[i].gameObject.activeSelf)
                {
                    if (i > 0)
                    {
                        elements[i].anchoredPosition = initialPositions[i];
                    }
                }
                else
                {
                    elements.RemoveAt(i);
                }
            }
            // Applies the height recorded by GetInitialPos and keeps the current width.
            container.sizeDelta = new Vector2(container.sizeDelta.x, initialContentSize);
        }

        void Update()
        {
            UpdateElements();
        }

        /// <summary>
        /// Works out, for each active element after the first, the position just below the element
        /// at the previous index, and adds up the stacked height, starting from the first element's
        /// height plus spacing.
        /// </summary>
        public void GetInitialPos()
        {
            if (useParentChildren)
            {
                elements.Clear();
                for (int i = 0; i < contentParent.childCount; i++)
                {
                    if (contentParent.GetChild(i).gameObject.activeSelf)
                    {
                        elements.Add(contentParent.GetChild(i).GetComponent<RectTransform>());
                    }
                }
            }

            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].pivot = new Vector2(elements[i].pivot.x, 1f);
                if (elements[i].gameObject.activeSelf)
                {
                    if (i > 0)
                    {
                        // Measures from the element at index i-1 as it currently stands, not from
                        // a freshly computed position.
                        initialPositions.Add(new Vector2(elements[i].anchoredPosition.x, elements[i - 1].anchoredPosition.y - elements[i - 1].sizeDelta.y - spacing));
                        initialContentSize += elements[i].sizeDelta.y + spacing;
                    }
                    else
                    {
                        initialContentSize = elements[i].sizeDelta.y + spacing;
                    }
                }
            }
        }

        /// <summary>
        /// Lays the elements out top-down and sets the container height to the sum of each shown
        /// element's height plus spacing.
        /// </summary>
        public void UpdateElements()
        {
            if (useParentChildren)
            {
                // Get all elements from children
                elements.Clear();
                for (int i = 0; i < contentParent.childCount; i++)
                {
                    if (contentParent.GetChild(i).gameObject.activeSelf)
                    {
                        elements.Add(contentParent.GetChild(i).GetComponent<RectTransform>());
                    }
                }
            }

            float newContentSize = 0;
            float totalContentSize = 0;
            // A hidden element stays in the list, so it is laid out again once shown.
            int previous = -1;
            for (int i = 0; i < elements.Count; i++)
            {
                // A top pivot makes anchoredPosition the element's top edge, which the stacking
                // arithmetic below relies on.
                elements[i].pivot = new Vector2(elements[i].pivot.x, 1f);
                if (elements[i].gameObject.activeSelf)
                {
                    if (previous >= 0)
                    {
                        // The first shown element keeps its own position; each later one hangs off
                        // the previous shown one's freshly set position, so loop order matters.
                        elements[i].anchoredPosition = new Vector2(elements[i].anchoredPosition.x, elements[previous].anchoredPosition.y - elements[previous].sizeDelta.y - spacing);
                        totalContentSize += elements[i].sizeDelta.y + spacing;
                        newContentSize += elements[i].sizeDelta.y + spacing;
                    }
                    else
                    {
                        totalContentSize = elements[i].sizeDelta.y + spacing;
                        newContentSize = elements[i].sizeDelta.y + spacing;
                    }
                    previous = i;
                }
            }
            // For example, with spacing 10, heights 50 and 30, and the first at y 0, the second
            // goes to y -60 and the container gets 60 + 40 = 100; with no shown element it gets 0.
            container.sizeDelta = new Vector2(container.sizeDelta.x, newContentSize);
        }
    }
}
