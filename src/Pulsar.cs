using UnityEngine;

public class Pulsar : MonoBehaviour {

	private float counter = 0.0f;
	public float Wave = 0.2f;
	public float Speed = 3;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		counter += Time.deltaTime * Speed;
		// Scale oscillates between 1 - Wave and 1 + Wave; the defaults give 0.8 to 1.2.
		float scale = 1 + Mathf.Sin (counter)*Wave;
		gameObject.transform.localScale = new Vector3 (scale, scale, scale);
	}
}
