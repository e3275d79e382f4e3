/*
 * Destroys its own game object when DestoryGo is called.
 */
using UnityEngine;
using DG.Tweening;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeAnimObjectDestroy : MonoBehaviour
    {
        public void DestoryGo()
        {
            Destroy(this.gameObject);
        }
    }
}
