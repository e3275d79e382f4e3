/*
 * When the object's collider is clicked, raises ShowDialog with the dialog ID set in the
 * inspector.
 */
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Storyline
{
    class SpecificDialogTrigger: MonoBehaviour
    {
        [SerializeField] string m_dialogID;

        public void OnMouseDown()
        {
            ApplicationContainer.Instance.EventHolder.ShowDialog(m_dialogID);
        }
    }
}
