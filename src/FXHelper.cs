/*
 * Puts pooled visual effects on the ground and hands them back to the pool after a delay.
 * PlaceFXUnder takes an instance from FXPoolCollector and drops it onto the environment surface
 * below a point. PlayFX adds a timer whose callback returns that instance.
 */
using UnityEngine;

public class FXHelper
{
    // Fields
    private static int _fxCounter;
    private static int _environmentLayerMask = LayerMask.GetMask(GameConstants.EnvironmentLayer);
    private static float _raycastDistance = 10f;
    private static float _firingShift = 5f;
    private static float _placementShift = 0.1f;

    // Methods
    public static FXWrapper PlaceFXUnder(Vector3 position, string fxName)
    {
        var fxInstance = FXPoolCollector.Instance.GetFXInstance(fxName);
        // The ray starts 5 units above the point and reaches 10 units down. A point at y 2 over
        // ground at y 0 lands the effect at y 0.1. On a miss the raw position is kept.
        if (Physics.Raycast(position + Vector3.up * _firingShift, Vector3.down, out var hitInfo, _raycastDistance, _environmentLayerMask))
            fxInstance.transform.position = hitInfo.point + Vector3.up * _placementShift;
        else
            fxInstance.transform.position = position;
        return fxInstance;
    }

    public static void PlayFX(string fxName, Vector3 fxPosition, float fxTime)
    {
        var fxInstance = PlaceFXUnder(fxPosition, fxName);
        // The counter gives every call its own timer name, such as "Spark0" and then "Spark1".
        EntryPoint.Instance.TimerManager.SetTimer($"{fxName}{_fxCounter++}", fxTime, timerHash =>
        {
            if (FXPoolCollector.Instance == null || fxInstance == null) return;
            FXPoolCollector.Instance.ReturnFXInstance(fxInstance, fxName);
        });
    }
}
