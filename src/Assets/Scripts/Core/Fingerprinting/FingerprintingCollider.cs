/*
 * While a fingerprinting tool is active and the left mouse button is held, moving the pointer over
 * this collider hides the matching collider in the tool's list. Once every collider in that list
 * is inactive, OnAllFingerZoneChecked is raised.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Fingerprinting
{
    public class FingerprintingCollider : MonoBehaviour
    {
        [SerializeField] FingerprintingTool m_fingerprintingTool;

        private void OnMouseEnter()
        {
            if(Singleton<ApplicationContainer>.Instance.FingerprintingController.ActiveToolId != string.Empty && Input.GetMouseButton(0))
            {
                // The match is by GameObject name, so the list must hold a collider whose name
                // equals this object's name.
                GameObject collider = m_fingerprintingTool.AllToolColliders.Find(n => n.name == transform.name);
                collider.SetActive(false);

                foreach (GameObject item in m_fingerprintingTool.AllToolColliders)
                {
                    if (item.activeSelf)
                    {
                        // A collider that is still active means the zone is not finished yet.
                        return;
                    }
                }

                Singleton<ApplicationContainer>.Instance.EventHolder.OnAllFingerZoneChecked();
            }
        }
    }
}
