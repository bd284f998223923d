using UnityEngine;

public class DisableIfNoNextLevel : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// On the last scene in build order there is no next level, so this object is removed.
		if(Application.loadedLevel + 1 >= Application.levelCount) 
		{
			Destroy(gameObject);
		}
	}
}
