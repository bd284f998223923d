/*
 * Shows an unlock prompt for the current scene and removes it when the saved maximum level is
 * already past this index; unlock saves the next index as the maximum.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIA {
	public class LevelUnlocker : MonoBehaviour {

		public Text levelText;

		// Use this for initialization
		void Start () {
			levelText.text = "Unlock level: " + UnityEngine.Application.loadedLevel;
			if(UnityEngine.Application.loadedLevel < Constants.getMaxLevel()){
				levelText.color = Color.blue;
				Destroy( gameObject);
			}
		}

		public void unlock(){
			int level = Application.loadedLevel + 1;
			Constants.setMaxLevel(level);
			Debug.Log ("unlock"+ level);
			Destroy( gameObject);
		}
	}
}
