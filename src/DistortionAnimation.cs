/*
 * Grows the object's local scale by two units per second on every axis, with no upper bound.
 */
using UnityEngine;


public class DistortionAnimation : MonoBehaviour {
	void Update () {
		this.gameObject.transform.localScale += new Vector3(Time.deltaTime, Time.deltaTime, Time.deltaTime) * 2;
	}
}
