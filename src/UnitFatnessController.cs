/*
 * Sets an "_Amount" float on every material of the child renderers, growing it in steps up to a
 * cap and resetting it to zero.
 */
using UnityEngine;

public class UnitFatnessController : MonoBehaviour
{
    private Renderer[] _renderers;
    private const float _maxFatness = 0.1f;
    private const float _minFatness = 0f;
    private const float _fatnessNormalisedStep = 0.2f;
    private float _currentFatness;

    private void Awake()
    {
        _renderers = GetComponentsInChildren<Renderer>();
    }

    public void IncreaseFatness()
    {
        // Lerp clamps its factor, so the fifth call reaches the cap. A factor of 0.2 gives 0.02
        // and 1.0 gives 0.1, and further calls keep 0.1 while the counter keeps growing.
        _currentFatness += _fatnessNormalisedStep;
        SetFatness(_currentFatness);
    }

    public void ResetFatness()
    {
        _currentFatness = _minFatness;
        SetFatness(_minFatness);
    }

    private void SetFatness(float normalizedFatness)
    {
        float realFatness = Mathf.Lerp(_minFatness, _maxFatness, normalizedFatness);
        foreach (Renderer renderer in _renderers)
        {
            foreach (Material material in renderer.materials)
            {
                material.SetFloat("_Amount", realFatness);
            }
        }
    }
}
