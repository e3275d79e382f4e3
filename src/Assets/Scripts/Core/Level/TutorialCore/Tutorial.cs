/*
 * Highlights scene objects for a tutorial step by shifting them by minus an offset along z,
 * optionally pointing at them with arrows, and later puts everything back. ShowTutorial stores the
 * objects and the offset in fields, and CloseTutorial reads those same fields to undo each move,
 * so both directions use the same offset. The index overload also disables the colliders of chosen
 * objects, and CloseTutorial re-enables them. Closing destroys this whole instance, arrows
 * included.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.TutorialCore
{
    public class Tutorial : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_panel;
        [SerializeField]
        private GameObject m_arrow;

        private bool m_isActive;
        /// <summary>
        /// Objects of the step being shown; CloseTutorial walks this array to undo the z shift, and
        /// the index overload addresses it by position.
        /// </summary>
        private GameObject[] m_curentOng;
        private List<int> m_currentIndexes;
        /// <summary>
        /// Offset applied on show and reversed on close: an object at z 0 with offset 200 sits at
        /// -200 while shown and returns to 0 afterwards.
        /// </summary>
        private float m_zOffset;

        /// <summary>
        /// Shows the panel on the named layer unless isHidPanel is set, then shifts each object by
        /// -z. With a null array only the panel is set up and nothing moves.
        /// </summary>
        public void ShowTutorial(
            GameObject[] objects,
            float z,
            bool isArrow,
            bool isHidPanel = false,
            string layer = "Default")
        {
            m_panel.gameObject.layer = LayerMask.NameToLayer(layer);
            m_panel.gameObject.SetActive(!isHidPanel);
            m_zOffset = z;
            m_curentOng = objects;
            m_isActive = true;
            if(objects == null)
            {
                return;
            }

            foreach (GameObject obj in objects)
            {
                obj.transform.position = obj.transform.position - new Vector3(0, 0, m_zOffset);
                if (isArrow)
                {
                    // Arrows are parented to this tutorial, so the Destroy in CloseTutorial
                    // removes them too.
                    GameObject arr = Instantiate(m_arrow, transform);
                    // An object below y 0 gets its arrow 2 units above it, rotated -90 degrees;
                    // any other object gets it 2 units below, rotated 90 degrees, so the arrow
                    // sits on the side toward y 0.
                    if (obj.transform.position.y < 0f)
                    {
                        arr.transform.position = obj.transform.position + new Vector3(0, 2f, 0);
                        arr.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -90f));
                    }
                    else
                    {
                        arr.transform.position = obj.transform.position - new Vector3(0, 2f, 0);
                        arr.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
                    }
                }

                // Children named angle_1 to angle_4 moved with their parent, so adding the offset
                // back returns them to their earlier world z while the parent stays shifted; a
                // child at z 0 with offset 200 goes to -200 with the parent and back to 0 here.
                if(obj.transform.Find("angle_1") !=null)
                {
                    obj.transform.Find("angle_1").transform.position = obj.transform.Find("angle_1").transform.position + new Vector3(0, 0, m_zOffset);
                }

                if (obj.transform.Find("angle_2") != null)
                {
                    obj.transform.Find("angle_2").transform.position = obj.transform.Find("angle_2").transform.position + new Vector3(0, 0, m_zOffset);
                }

                if (obj.transform.Find("angle_3") != null)
                {
                    obj.transform.Find("angle_3").transform.position = obj.transform.Find("angle_3").transform.position + new Vector3(0, 0, m_zOffset);
                }

                if (obj.transform.Find("angle_4") != null)
                {
                    obj.transform.Find("angle_4").transform.position = obj.transform.Find("angle_4").transform.position + new Vector3(0, 0, m_zOffset);
                }
            }
        }

        /// <summary>
        /// Same as the arrow-free show, plus switching off input on the objects at the given
        /// positions in objects; each index must lie within that array, and CloseTutorial
        /// re-enables the same positions.
        /// </summary>
        public void ShowTutorial(
            GameObject[] objects, 
            float z, 
            List<int> indexes, 
            bool isHidPanel = false,
            string layer = "Default")
        {
            // Stored before the shared show so CloseTutorial knows which colliders to restore.
            m_currentIndexes = indexes;
            m_panel.gameObject.SetActive(!isHidPanel);
            ShowTutorial(objects, z, false, isHidPanel, layer);

            foreach (int index in m_currentIndexes)
            {
                // A LevelItem with a SpriteRenderer has its box collider switched off through its
                // own method; anything else falls back to a PolygonCollider2D if it has one.
                var item = m_curentOng[index].GetComponent<LevelItem>();
                if (item != null && item.SpriteRenderer != null)
                {
                    item.SwitchBoxCollider(false);
                }
                else
                {
                    var collider = m_curentOng[index].GetComponent<PolygonCollider2D>();
                    if (collider != null)
                    {
                        collider.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses ShowTutorial: objects move back by +z and their angle children by -z, restoring
        /// the earlier layout. Exceptions thrown while restoring the angle children are swallowed,
        /// so the loop still continues with the next object.
        /// </summary>
        public void CloseTutorial()
        {
            if (m_curentOng != null)
            {
                foreach (GameObject obj in m_curentOng)
                {
                    if (obj != null)
                    {
                        obj.transform.position = obj.transform.position + new Vector3(0, 0, m_zOffset);
                    }
                    try
                    {
                        obj.transform.Find("angle_1").transform.position = obj.transform.Find("angle_1").transform.position - new Vector3(0, 0, m_zOffset);
                        obj.transform.Find("angle_2").transform.position = obj.transform.Find("angle_2").transform.position - new Vector3(0, 0, m_zOffset);
                        obj.transform.Find("angle_3").transform.position = obj.transform.Find("angle_3").transform.position - new Vector3(0, 0, m_zOffset);
                        obj.transform.Find("angle_4").transform.position = obj.transform.Find("angle_4").transform.position - new Vector3(0, 0, m_zOffset);
                    }
                    catch { }
                }
            }

            // Re-enables the colliders switched off by the index overload, using the same
            // LevelItem or PolygonCollider2D choice.
            if (m_currentIndexes != null && m_currentIndexes.Count > 0)
            {
                foreach (int index in m_currentIndexes)
                {
                    var item = m_curentOng[index].GetComponent<LevelItem>();
                    if (item != null && item.SpriteRenderer != null)
                    {
                        item.SwitchBoxCollider(true);
                    }
                    else
                    {
                        var collider = m_curentOng[index].GetComponent<PolygonCollider2D>();
                        if (collider != null)
                        {
                            collider.enabled = true;
                        }
                    }
                }
            }

            m_isActive = false;
            // Destroys the whole tutorial instance, so the caller must drop its reference and
            // create a new one for the next step.
            Destroy(gameObject);
        }
    }
}
