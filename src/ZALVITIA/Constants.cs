using UnityEngine;

namespace ZALVITIA {
	/// <summary>
	/// Game-wide state and services: the pause flag, sign-in, game over, unlocked levels and boots.
	/// </summary>
	public static class Constants {

		public static bool Paused = false;

		public static bool GamePaused() {
			return Paused;
		}

		public static void LoginUser() {
			Social.localUser.Authenticate(success => Debug.Log("Sign in: " + success));
		}

		/// <summary>
		/// Adds the run's coins to the profile; the total is reported only for a signed-in user.
		/// </summary>
		public static void GameOver(int score, float distance, int totalScore) {
			GameData data = new GameData();
			data.coins += score;
			data.SaveToPlayerPrefs();
			if (Social.localUser.authenticated) {
				Social.ReportScore(totalScore, "total_score", success => Debug.Log("Score reported: " + success));
			}
		}

		/// <summary>
		/// The highest unlocked scene index.
		/// </summary>
		public static int getMaxLevel() {
			return PlayerPrefs.GetInt("MaxLevel", 0);
		}

		public static void setMaxLevel(int level) {
			PlayerPrefs.SetInt("MaxLevel", level);
		}

		public static string getBoughtBoots() {
			return new GameData().boots;
		}
	}
}
