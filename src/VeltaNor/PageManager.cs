/*
 * Runs one page's layout steps in a fixed order: element positions, scroll rect, header height,
 * then panel height, and last the vertical justification.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VeltaNor
{
    public class PageManager : MonoBehaviour
    {
        public VerticalJustification verticalJustifier;
        public FitToContent panelFitter;
        public AdaptiveScrollRect adaptiveScroll;
        public ElementPositioner elementPositioner;
        public FitToContent headerFitter;
        
        public void UpdatePanelObjects()
        {
            elementPositioner.UpdateElements();
            adaptiveScroll.UpdateScrollRect();
            

            // Only the header fitter is optional; every other reference must be set.
            if(headerFitter != null)
                headerFitter.UpdateContent();
            panelFitter.UpdateContent();
            verticalJustifier.UpdateJustification();
        }

    }
}
