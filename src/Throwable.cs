using UnityEngine;

/// <summary>
/// An obstacle that a hit knocks away: once thrown, it flies along the force it was given.
/// </summary>
public class Throwable : MonoBehaviour {

	private bool throwed = false;
	private Vector3 velocity;

	public bool IsThrowed () {
		return throwed;
	}

	public void Throw (Vector3 force) {
		throwed = true;
		velocity = force;
	}

	void Update () {
		if (throwed && !ZALVITIA.Constants.GamePaused()) {
			transform.position += velocity * Time.deltaTime;
		}
	}
}
