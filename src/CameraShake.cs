/*
 * Shakes the camera for a fixed time after ShakeThat by moving a wrapper transform along smooth
 * random offsets, then snaps the wrapper back to the origin.
 */
using UnityEngine;

    public class CameraShake : MonoBehaviour
    {
        [SerializeField]
        private Transform _cameraWrapper;

        [SerializeField]
        private float _duration = 0.25f;

        [SerializeField]
        private float _frequency = 4f;

        [SerializeField]
        private float _magnitude = 0.4f;

        /// <summary>
        /// The curve keeps full strength for the first 90% of the shake, then fades to zero by its
        /// end.
        /// </summary>
        [SerializeField]
        private AnimationCurve _damper = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1f, 0f));

        private float _elapsed;

        private bool _shaking;


        private void Update()
        {
            if (!_shaking)
                return;

            if (_elapsed < _duration)
                ShakeCamera();
            else
                Reset();
        }

        public void ShakeThat()
        {
            // Resetting first makes a shake that is already running restart from zero elapsed
            // time.
            Reset();
            _shaking = true;
        }

        private void Reset()
        {
            _elapsed = 0f;
            _shaking = false;
            // This clears z as well, while ShakeCamera keeps the wrapper's current z.
            _cameraWrapper.localPosition = Vector3.zero;
        }

        private void ShakeCamera()
        {
            _elapsed += Time.deltaTime;
            float progress = _elapsed / _duration;
            float damping = _damper.Evaluate(progress);
            Vector2 randomVector = GetRandomVector();
            Vector2 offset = randomVector * _magnitude * damping;
            _cameraWrapper.localPosition = new Vector3(offset.x, offset.y, _cameraWrapper.localPosition.z);
        }

        private Vector2 GetRandomVector()
        {
            // Noise of roughly 0..1 is mapped to -1..1, and the y sample reads a different row so
            // the two axes move independently.
            float x = Mathf.PerlinNoise(Time.time * _frequency, 0f) * 2f - 1f;
            float y = Mathf.PerlinNoise(Time.time * _frequency, 5f) * 2f - 1f;
            return new Vector2(x, y);
        }
    }
