/*
 * Holds one liquid for mixing. FillLiquid sets the shader fill at once and marks the beaker full,
 * EmptyLiquid marks it empty and tweens the fill toward minFillLevel, and the getters read tint
 * and texture from the liquid material.
 */
using UnityEngine;
using Pixelplacement;

public class MixingBeaker : MonoBehaviour
{
    public MixingTask parentTask;
    public Renderer liquidRenderer;
    public float minFillLevel;
    public float maxFillLevel;
    public int index;

    private bool isFull = true;

    public void FillLiquid()
    {
        liquidRenderer.material.SetFloat("_FillAmount", maxFillLevel);
        isFull = true;
    }

    public void EmptyLiquid(float duration)
    {
        // The flag clears before the tween starts, so IsFull is false for the whole drain.
        isFull = false;
        Tween.Value(liquidRenderer.material.GetFloat("_FillAmount"), minFillLevel, SetBeakerFillLevel, duration, 0f);
    }

    private void SetBeakerFillLevel(float value)
    {
        liquidRenderer.material.SetFloat("_FillAmount", value);
    }

    public bool IsFull()
    {
        return isFull;
    }

    public Color GetLiquidColour()
    {
        return liquidRenderer.material.GetColor("_Tint");
    }

    public Texture GetLiquidTexture()
    {
        return liquidRenderer.material.GetTexture("_MainTex");
    }

    public void Reset()
    {
        FillLiquid();
    }
}
