/*
 * Animates one float property of a material over a set duration. Each time the component is
 * enabled, a coroutine samples the curve at the normalized elapsed time and writes the result to
 * the named shader property once per frame. The loop stops once the elapsed time passes the
 * duration.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class _2DC_ShaderLerpDemo : MonoBehaviour
{
    [SerializeField]
    private Material mat;
    [SerializeField]
    private string variable;
    [SerializeField]
    private AnimationCurve anm;
    [SerializeField]
    private float m_duration = 3.3f;

    void OnEnable()
    {
        // With no material assigned, no animation starts.
        if (mat != null)
        {
            StartCoroutine(UpdateMaterial(m_duration));
        }
    }

    private IEnumerator  UpdateMaterial(float duration)
    {
        float movingTime = 0f;
        // Because of <=, the last value written is sampled at an elapsed time at or just below the
        // duration, so the curve's end value is reached only if a frame lands exactly on it. For
        // example, with 3.3 seconds at 0.016 per frame, the last sample is near 3.296/3.3.
        while (movingTime <= duration)            
        {
            mat.SetFloat(variable, anm.Evaluate(movingTime / duration));
            movingTime += Time.deltaTime;
            yield return null;
        }
    }




}
