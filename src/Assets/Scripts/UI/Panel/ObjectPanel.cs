/*
 * Base for UI panels. Show and Close switch the GameObject active or inactive, and Initialize is
 * an empty hook for subclasses. Each AddTimer call attaches a further Timer component to the
 * panel's GameObject.
 */
namespace Assets.Scripts.UI.Panel
{
    using Assets.Scripts.System.Tools;
    using UnityEngine;

    public class ObjectPanel : MonoBehaviour, IPanel, IUIElement
    {
        public ObjectPanel()
        {
        }

        public Timer AddTimer()
        {
            return base.gameObject.AddComponent<Timer>();
        }

        public virtual void Close()
        {
            if (base.gameObject != null)
            {
                base.gameObject.SetActive(false);
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Show()
        {
            base.gameObject.SetActive(true);
        }
    }
}
