using UnityEngine;

/// <summary>
/// The chaser behind the runner: each penalty point brings it one Step nearer along its local z.
/// </summary>
public class Father : MonoBehaviour {

	public float Step = 1f;
	private float startZ;

	void Awake () {
		startZ = transform.localPosition.z;
	}

	public void SetProgress (int penalty) {
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x, p.y, startZ - penalty * Step);
	}
}
