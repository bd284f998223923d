using UnityEngine;

namespace ZALVITIA {
	/// <summary>
	/// The in-game menu: its intro tween and the commands of its buttons.
	/// </summary>
	public class GameMenu : MonoBehaviour {

		public ResultsMenuAnimation resultsMenu;

		public void StartAnimation() {
			LeanTween.scale(gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.5f).setFrom(0.0f).setEase(LeanTweenType.easeOutBounce);
		}

		public void onCommand(string command) {
			switch (command) {
			case "unlock":
				resultsMenu.OpenMenu();
				break;
			case "restart":
				Constants.Paused = false;
				Application.LoadLevel(Application.loadedLevel);
				break;
			case "menu":
				Constants.Paused = false;
				Application.LoadLevel("MainMenu");
				break;
			case "pause":
				Constants.Paused = true;
				break;
			case "resume":
				Constants.Paused = false;
				break;
			}
		}

		public void restartTimeOut(float seconds) {
			Invoke("restart", seconds);
		}

		void restart() {
			onCommand("restart");
		}
	}
}
