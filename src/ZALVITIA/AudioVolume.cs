using UnityEngine;

namespace ZALVITIA {
	/// <summary>
	/// Applies the saved volume to the AudioSource on this object.
	/// </summary>
	public class AudioVolume : MonoBehaviour {

		public void updateVolume() {
			GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("Volume", 1f);
		}
	}
}
