/*
 * Moves a camera wrapper toward an offset above a followed Transform or a fixed point, smoothing
 * both position and tilt in each LateUpdate. Every frame a raycast from the offset position back
 * toward the target checks the environment layer. A hit switches from the clear offset, tilted 45
 * degrees and pulled back, to the dirty offset, tilted 80 degrees and nearly overhead. Either Init
 * overload applies the current zoom preset and subscribes to zoom commands once. Deinit reverses
 * this so Init can run again, and each zoom command cycles through three preset pairs.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour
{
    [SerializeField] private Transform _cameraWrapper;

    private Quaternion _clearRotation = Quaternion.Euler(45f, 0f, 0f);
    private Quaternion _dirtyRotation = Quaternion.Euler(80f, 0f, 0f);
    private Vector3 _clearPosition;
    private Vector3 _dirtyPosition;

    private Vector3 _shiftVector;
    private Quaternion _shiftRotation;
    private Transform _targetTransform;
    private Vector3 _targetVector;

    private float _speed = 2f;
    /// <summary>
    /// Length of the occlusion ray. At zoom 0 the offset is about 14.1 long, so the ray stops about
    /// 3.1 short of the target. At zoom 2 the offset is about 21.2, so only the half nearer the
    /// camera is tested.
    /// </summary>
    private float _threshold = 11f;

    private bool _inited;

    private int _environmentLayerMask;
    private int _currentZoomIndex;

    /// <summary>
    /// Clear and dirty presets are paired by index and must have equal counts, since one zoom index
    /// reads both lists.
    /// </summary>
    private List<Vector3> _clearZoomPresets = new List<Vector3>()
    {
        new Vector3(0f, 10f, -10f),
        new Vector3(0f, 12.5f, -12.5f),
        new Vector3(0f, 15f, -15f),
    };

    /// <summary>
    /// Z is fixed at -2 so that the blocked view sits almost straight above the target at every
    /// zoom height.
    /// </summary>
    private List<Vector3> _dirtyZoomPresets = new List<Vector3>()
    {
        new Vector3(0f, 10f, -2f),
        new Vector3(0f, 12.5f, -2f),
        new Vector3(0f, 15f, -2f),
    };

    private void Awake()
    {
        // Done in Awake so the mask is ready before the first LateUpdate that casts.
        CacheEnvironmentLayer();
    }

    public void Init(Transform target)
    {
        // A second Init while already inited is ignored, so the target cannot be swapped without
        // calling Deinit first.
        if (!_inited)
        {
            _targetTransform = target;
            CommonInit();
        }
    }

    private void CommonInit()
    {
        SetZoomSettings(_currentZoomIndex);
        EventController.Instance.GetEvent<BattleLocal_ChangeZoomCommand>().Subscribe(ChangeZoomCommandHandler);
        _inited = true;
    }

    public void Init(Vector3 target)
    {
        if (!_inited)
        {
            _targetVector = target;
            CommonInit();
        }
    }

    private void SetZoomSettings(int zoomIndex)
    {
        _clearPosition = _clearZoomPresets[zoomIndex];
        _dirtyPosition = _dirtyZoomPresets[zoomIndex];
    }

    private void ChangeZoomCommandHandler(BattleLocal_ChangeZoomCommand data)
    {
        // Cycles 0, 1, 2 and back to 0. The index is never reset, so the chosen zoom survives a
        // Deinit and Init pair.
        _currentZoomIndex = (_currentZoomIndex + 1) % _clearZoomPresets.Count;
        SetZoomSettings(_currentZoomIndex);
    }

    private void LateUpdate()
    {
        if (_inited)
        {
            UpdateShifts();
            ApplyShifts();
        }
    }

    private void CacheEnvironmentLayer()
    {
        _environmentLayerMask = LayerMask.GetMask(GameConstants.EnvironmentLayer);
    }

    private void UpdateShifts()
    {
        var target = GetTargetPosition();

        // Casts from the camera's would-be position along the offset reversed, that is toward the
        // target.
        if (Physics.Raycast(target + _clearPosition, -_clearPosition, _threshold, _environmentLayerMask))
        {
            _shiftVector = _dirtyPosition;
            _shiftRotation = _dirtyRotation;
            return;
        }

        _shiftVector = _clearPosition;
        _shiftRotation = _clearRotation;
    }

    private void ApplyShifts()
    {
        if (_targetTransform != null)
        {
            // The factor is deltaTime times 2. At 60 fps that is about 0.033, so each frame closes
            // roughly 3% of the remaining gap, which gives an easing-out motion. Lerp clamps
            // factors above 1.
            _cameraWrapper.position = Vector3.Lerp(_cameraWrapper.position, _targetTransform.position + _shiftVector, Time.deltaTime * _speed);
        }
        else
        {
            _cameraWrapper.position = Vector3.Lerp(_cameraWrapper.position, _targetVector + _shiftVector, Time.deltaTime * _speed);
        }
        _cameraWrapper.rotation = Quaternion.Lerp(_cameraWrapper.rotation, _shiftRotation, Time.deltaTime * _speed);
    }

    private Vector3 GetTargetPosition()
    {
        return _targetTransform != null ? _targetTransform.position : _targetVector;
    }

    public void Deinit()
    {
        if (_inited)
        {
            _inited = false;
            // Only the Transform is cleared; _targetVector keeps its last value.
            _targetTransform = null;
            EventController.Instance.GetEvent<BattleLocal_ChangeZoomCommand>().Unsubscribe(ChangeZoomCommandHandler);
        }
    }
}
