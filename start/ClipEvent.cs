// The host's stand-in for an animation clip that a prefab plays from the moment it comes alive
// and that sends an animation event at its end (clips are art, and absent here).
using System.Collections;
using UnityEngine;

namespace Start
{
    public class ClipEvent : MonoBehaviour
    {
        /// <summary>
        /// The message the clip's event sends to the object's scripts.
        /// </summary>
        public string EventName;

        /// <summary>
        /// Seconds of game time until the event: a state lasts one second here.
        /// </summary>
        public float Length = 1f;

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(Length);
            gameObject.SendMessage(EventName);
        }
    }
}
