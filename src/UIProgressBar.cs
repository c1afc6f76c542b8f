using UnityEngine;

/// <summary>
/// A bar filled by fillAmount, from 0 (empty) to 1 (full).
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    public float fillAmount { get; set; }
}
