/*
 * Drives one section of a result tube's liquid shader. Filling sets the texture and three colours,
 * then tweens `_FillAmount` from its current value up to `maxFillLevel`. Emptying snaps
 * `_FillAmount` straight to `minFillLevel`. `isFull` follows the last call and is set as soon as a
 * fill starts, not when its tween ends.
 */
using UnityEngine;
using Pixelplacement;

public class MixingResultLiquidSection : MonoBehaviour
{
    public Renderer liquidRenderer;

    public float minFillLevel;
    public float maxFillLevel;

    private bool isFull = true;

    public void FillLiquid(Texture patternTexture, Color colour, float duration)
    {
        liquidRenderer.material.SetTexture("_MainTex", patternTexture);
        liquidRenderer.material.SetColor("_Tint", colour);
        liquidRenderer.material.SetColor("_TopColor", colour);
        liquidRenderer.material.SetColor("_FoamColor", colour);
        // The tween starts from whatever `_FillAmount` the material holds now, so a partly filled
        // section rises from there rather than from `minFillLevel`.
        Tween.Value(liquidRenderer.material.GetFloat("_FillAmount"), maxFillLevel, SetFillLevel, duration, 0.0f, null, Tween.LoopType.None, null, null, true);
        isFull = true;
    }

    public void EmptyLiquid()
    {
        liquidRenderer.material.SetFloat("_FillAmount", minFillLevel);
        isFull = false;
    }

    private void SetFillLevel(float value)
    {
        liquidRenderer.material.SetFloat("_FillAmount", value);
    }

    public void SetFillLevelForEndGame()
    {
        // Overshoots the full level by one whole range, e.g. min 0.2 and max 0.6 give 0.6 + 0.4 =
        // 1.0.
        float newValue = maxFillLevel + (maxFillLevel - minFillLevel);
        liquidRenderer.material.SetFloat("_FillAmount", newValue);
    }

    public bool IsFull()
    {
        return isFull;
    }

    public void Reset()
    {
        EmptyLiquid();
    }
}
