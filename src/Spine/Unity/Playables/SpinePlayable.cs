/*
 * Delegate type for handlers that receive a Spine event.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Spine.Unity.Playables {
	public delegate void SpineEventDelegate (Spine.Event e);
}
