/*
 * Clickable tool in the location overview: a click turns its collider off, plays a 0.5-second
 * sinus scale-up to 1.5, and then raises the collect event with the GameObject's name and special
 * flag.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.LocationOverview
{
    public class LocationOverviewToolBase : MonoBehaviour
    {
        [SerializeField] private bool m_isSpecialTool;
        [SerializeField] private SpriteRenderer m_spriteRenderer;
        [SerializeField] private PolygonCollider2D m_polygonCollider2D;

        public bool IsSpecialTool { get => m_isSpecialTool; set => m_isSpecialTool = value; }
        public SpriteRenderer SpriteRenderer { get => m_spriteRenderer; set => m_spriteRenderer = value; }

        public void OnToolClick()
        {
            // Turning the collider off first blocks repeat clicks while the animation runs.
            m_polygonCollider2D.enabled = false;
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.SinusScale(transform, transform.localScale, new Vector2(1.5f, 1.5f), 0.5f, () => {
                ApplicationContainer.Instance.EventHolder.OnCollectToolLocOver(gameObject.name, m_isSpecialTool);
            }));
        }

        public void ActivTool(bool active) 
        {
            m_polygonCollider2D.enabled = active;
        }
    }
}
