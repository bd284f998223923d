/*
 * Shows each splash image in turn on a coroutine, waiting the seconds its play and then its hide
 * return, and after the last loads the MainMenu scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashImages : MonoBehaviour {


	public BaseImage[] splashImages;

	// Use this for initialization
	public void Start () {
		StartCoroutine (handleSplashImages());
	}

	IEnumerator handleSplashImages() {
		
		for(int i = 0; i < splashImages.Length; i++) {
			splashImages[i].gameObject.SetActive(true);
			
			yield return new WaitForSeconds(splashImages[i].play());
			yield return new WaitForSeconds(splashImages[i].hide());
		}
		
		Application.LoadLevel ("MainMenu");
	}
}
