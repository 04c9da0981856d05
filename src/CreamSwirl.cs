/*
 * Cream swirl that starts hidden at zero scale with a random yaw and a random target size, then
 * grows to that size with an overshooting ease when PlayScaleUp is called. Reset hides it again.
 * Init must run first, since _maxScale stays 0 until then.
 */
using Pixelplacement;
using UnityEngine;

public class CreamSwirl : MonoBehaviour
{
    public GameObject swirlModel;

    private float _maxScale = 0.0f;
    private float _scaleDuration = 0.4f;
    private bool _isVisible = false;
    private Camera _viewCamera;

    #region Public Functions
    public void Init(Vector3 pos, Camera camera, float scaleMin, float scaleMax)
    {
        transform.localPosition = pos;
        swirlModel.transform.localScale = Vector3.zero;
        // Any float in the range, e.g. 0.8 to 1.2, becomes the uniform scale the model grows to.
        _maxScale = UnityEngine.Random.Range(scaleMin, scaleMax);
        Vector3 euler = transform.localEulerAngles; // xyz
        euler.y = UnityEngine.Random.Range(0, 360);
        transform.localEulerAngles = euler;
        _viewCamera = camera;
    }

    public bool IsVisible()
    {
        return _isVisible;
    }

    public void PlayScaleUp()
    {
        Tween.LocalScale(swirlModel.transform, new Vector3(_maxScale, _maxScale, _maxScale), _scaleDuration, 0.0f, Pixelplacement.Tween.EaseOutBack, Tween.LoopType.None, null, null, true);
        _isVisible = true;
    }

    public void Reset()
    {
        swirlModel.transform.localScale = Vector3.zero;
        _isVisible = false;
    }
    #endregion
}
