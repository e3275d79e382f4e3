/*
 * Shakes a camera by repeatedly moving its local position to a random nearby point and back,
 * driven by two global events. Start subscribes Initialize and SetActiveVibration to the
 * application's event holder, and OnDestroy removes both. Initialize has to run before vibration
 * is switched on, because it picks the transform (main camera or world camera) and sets the shake
 * size and speed. Switching on starts VibrationLoop, which stores the resting position in m_center
 * so that switching off can put the camera back there.
 */
using System.Collections;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.StoryLine.SpecificTools
{
    class CameraSchaker : MonoBehaviour
    {
        /// <summary>
        /// Length of each random offset in local units; Initialize overwrites this default.
        /// </summary>
        public float m_amplitude = 0.1f;
        /// <summary>
        /// Length in seconds of each half of a shake, passed to both the outward and the return
        /// move.
        /// </summary>
        public float m_duration = 0.01f;
        /// <summary>
        /// Non-null only while a loop is running, so SetActiveVibration knows whether there is
        /// anything to stop and reset.
        /// </summary>
        private Coroutine m_movingHandler;
        private Vector3 m_center;

        private Transform m_cameraLocal;
        private bool m_isActive;
        void Start()
        {
            ApplicationContainer.Instance.EventHolder.OnInintialzeCameraShakerEvent += Initialize;
            ApplicationContainer.Instance.EventHolder.OnSetActiveCameraVibrationEvent += SetActiveVibration;
        }

        void OnDestroy()
        {
            ApplicationContainer.Instance.EventHolder.OnInintialzeCameraShakerEvent -= Initialize;
            ApplicationContainer.Instance.EventHolder.OnSetActiveCameraVibrationEvent -= SetActiveVibration;
        }

        public void Initialize(bool isMainCamera, float amplitude, float duration)
        {
            if (isMainCamera)
            {
                m_cameraLocal = Camera.main.transform;
            }
            else
            {
                m_cameraLocal = ApplicationContainer.Instance.WorldCamera.transform;
            }
            m_amplitude = amplitude;
            m_duration = duration;
        }

        public void SetActiveVibration(bool value)
        {
            m_isActive = value;
            // StopAllCoroutines also halts the in-flight SinusMove steps, so the camera is put
            // back on its center.
            if (m_movingHandler != null)
            {
                StopAllCoroutines();
                m_cameraLocal.localPosition = m_center;
                m_movingHandler = null;
            }
            //Shake it!
            if (value)
            {
                m_movingHandler = StartCoroutine(VibrationLoop());
            }
        }

        IEnumerator VibrationLoop()
        {
            // The center is read once per loop, so every shake leaves from and returns to this
            // point rather than from wherever the last move ended.
            Vector3 center = m_cameraLocal.localPosition;
            m_center = center;

            // The flag is checked once per cycle, so a cycle already under way finishes unless its
            // coroutines are stopped.
            while (m_isActive)
            {
                // A random direction of length one, scaled: with amplitude 0.1 the camera moves
                // 0.1 units away from center.
                Vector3 randomShift = Random.onUnitSphere * m_amplitude;
                
                  StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_cameraLocal, center, center + randomShift, m_duration, 
                  () =>
                  {
                      StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.SinusMove(m_cameraLocal, center + randomShift, center,
                          m_duration));
                  }));
                  
                // Waits for both halves to finish before starting the next shake; with duration
                // 0.01 a new shake begins every 0.02 s.
                yield return new WaitForSeconds(m_duration * 2);
            }
        }
    }
}
