/*
 * Deactivates its own GameObject when ScaleOutComplete is called.
 */
using UnityEngine;

public class HappoHand : MonoBehaviour
{
    public void ScaleOutComplete()
    {
        gameObject.SetActive(false);
    }
}
