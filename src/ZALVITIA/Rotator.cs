/*
 * Spins the object about upVec at rotationSpeed times direction degrees per second.
 */
using UnityEngine;

namespace ZALVITIA {
	public class Rotator : MonoBehaviour {
		
		public float rotationSpeed = 55f;
		public float direction = 1.0f;
		public Vector3 upVec = Vector3.up;
		
		void Update () {
			transform.Rotate (upVec * Time.deltaTime * rotationSpeed * direction);
		}
	}
}
