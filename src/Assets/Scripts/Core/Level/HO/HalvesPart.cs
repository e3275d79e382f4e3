using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    /// <summary>
    /// One half of an HO_Halves piece: the tap its collider receives goes to the piece, with the
    /// half's number (1 or 2).
    /// </summary>
    public class HalvesPart : MonoBehaviour
    {
        public int Index;

        private void OnMouseDown()
        {
            GetComponentInParent<HO_Halves>().OnMouseDown(Index);
        }

        private void OnMouseUp()
        {
            GetComponentInParent<HO_Halves>().OnMouseUp(Index);
        }
    }
}
