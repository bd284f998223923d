using UnityEngine;

/// <summary>
/// A shot from the runner: it flies ahead and removes the first obstacle in its way.
/// </summary>
public class Bullet : MonoBehaviour {

	public LevelGenerator Generator;
	public PlayerPhysics Player;
	public float Speed = 20f;

	void Update () {
		if (ZALVITIA.Constants.GamePaused()) return;
		float step = Speed * Time.deltaTime;
		RaycastHit hit;
		// The world comes toward the bullet too, so the ray also covers the world's step.
		if (Physics.Raycast(transform.position, Vector3.forward, out hit, step + Generator.Speed.magnitude, Player.BlocksLayerMask)
			&& hit.collider.tag == "Looseblock") {
			Generator.RemoveGameBlock(hit.collider.gameObject);
			Destroy(gameObject);
			return;
		}
		transform.position += Vector3.forward * step;
	}
}
