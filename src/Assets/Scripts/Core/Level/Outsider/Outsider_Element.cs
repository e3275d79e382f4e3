/*
 * A pool or card piece. Build sets its sprite, its colour and whether its collider is on. Clicking
 * a piece whose collider is on passes that piece to the shared event holder's OnItemActive.
 */
using Assets.Scripts.System.Application;
using UnityEngine;


namespace Assets.Scripts.Core.Level.Outsider
{
    class Outsider_Element : LevelItem
    {
        [SerializeField] Collider2D m_collider;


        public Sprite Sprite { get { return m_spriteRenderer.sprite; } }
        public Color32 Color { get { return m_spriteRenderer.color; } }


        public void Initialize(Sprite sprite, Color32 color, bool interactable)
        {
            m_spriteRenderer.sprite = sprite;
            m_spriteRenderer.color = color;
            // Build passes false for card pieces, so only pool pieces respond to clicks.
            m_collider.enabled = interactable;
        }


        public override void OnMouseDown()
        {
            ApplicationContainer.Instance.EventHolder.OnItemActive(this);
        }


        public override string ToString() { return string.Format("Shape-{0}, Color-{1};", Sprite.name, Color.ToString()); }
    }
}
