using UnityEngine;
using Pixelplacement;

public class UFOPathController : MonoBehaviour
{
    public Spline movementPath;
    public Transform ufoTransform;
    // Start is called before the first frame update
    void Start()
    {
        // Travels the whole spline from 0 to 1 every 5 seconds, looping forever from Start.
        Tween.Spline(movementPath, ufoTransform, 0, 1, false, 5, 0, Tween.EaseLinear, Tween.LoopType.Loop);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
