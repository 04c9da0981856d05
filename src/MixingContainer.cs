/*
 * Converts a 0 to 1 fill ratio into the liquid shader's fill value and sets or reads the liquid
 * tint.
 */
using UnityEngine;
using Pixelplacement;

public class MixingContainer : MonoBehaviour
{
    public Renderer liquidRenderer;

    private float fillRatio;

    private const float ShaderFillMax = 0.4f;
    private const float ShaderFillMin = 0.77f;

    public void SetFillRatio(float ratio)
    {
        // The ratio is stored as given, but Mathf.Lerp below clamps it: 0 gives 0.77, 1 gives 0.4
        // and 0.5 gives 0.585.
        fillRatio = ratio;

        // Convert normal 0f - 1f fill ratio to shader fill value
        float shaderFillValue = Mathf.Lerp(ShaderFillMin, ShaderFillMax, fillRatio);
        liquidRenderer.material.SetFloat("_FillAmount", shaderFillValue);
    }

    public float GetFillRatio()
    {
        return fillRatio;
    }

    public void SetColour(Color color)
    {
        liquidRenderer.material.SetColor("_Tint", color);
    }

    public Color GetColour()
    {
        return liquidRenderer.material.GetColor("_Tint");
    }
}
