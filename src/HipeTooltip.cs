using UnityEngine;

/// <summary>
/// A tooltip that draws attention to a button while its window is shown.
/// </summary>
public class HipeTooltip : MonoBehaviour
{
    public void StartHiping()
    {
        gameObject.SetActive(true);
    }

    public void StopHiping()
    {
        gameObject.SetActive(false);
    }
}
