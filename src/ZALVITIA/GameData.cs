/*
 * Holds the player's nickname, coin and ticket counts and a boots string, copying them to and from
 * PlayerPrefs and a compact byte array.
 */
using System;
using System.IO;

namespace ZALVITIA {
	[Serializable]
	class GameData {
		public string nick;
		public int coins;
		public int tikets;
		public string boots;


		/// <summary>
		/// Constructing an instance reads the stored values at once.
		/// </summary>
		public GameData () {
			LoadFromPlayerPrefs ();
		}

		public void SaveToPlayerPrefs() {
			UnityEngine.PlayerPrefs.SetString ("Nick", nick);
			UnityEngine.PlayerPrefs.SetInt ("Coins", coins);
			UnityEngine.PlayerPrefs.SetInt ("Tickets", tikets);
			UnityEngine.PlayerPrefs.SetString ("BOUGHT_BOOTS", boots);
		}

		public void LoadFromPlayerPrefs() {
			nick = UnityEngine.PlayerPrefs.GetString ("Nick", string.Empty);
			coins = UnityEngine.PlayerPrefs.GetInt ("Coins", 0);
			tikets = UnityEngine.PlayerPrefs.GetInt ("Tickets", 0);
			// Without a stored value, boots defaults to "GREEN".
			boots = UnityEngine.PlayerPrefs.GetString ("BOUGHT_BOOTS", "GREEN");
		}

		/// <summary>
		/// Layout is nick, coins as Int32, tikets as Int32, boots; each string is a presence flag
		/// then, if true, a length-prefixed string. The array is taken after the writer is
		/// disposed, so all writes are flushed.
		/// </summary>
		public byte[] SerializeGameData() {
			byte[] data;
			using (MemoryStream memoryStream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(memoryStream)) {
					WriteString(writer, nick);
					writer.Write(coins);
					writer.Write(tikets);
					WriteString(writer, boots);
				}
				data = memoryStream.ToArray();
			}
			return data;
		}


		/// <summary>
		/// Reads fields in exactly the order SerializeGameData writes them.
		/// </summary>
		public void DeserializeGameData (byte[] data) {
			using (MemoryStream mmStream = new MemoryStream(data)) {
				using (BinaryReader reader = new BinaryReader(mmStream)) {
					this.nick = ReadString(reader);
					this.coins = reader.ReadInt32();
					this.tikets = reader.ReadInt32();
					this.boots = ReadString(reader);
				}
			}
		}

		private static void WriteString(BinaryWriter writer, string value) {
			writer.Write(value != null);
			if (value != null) {
				writer.Write(value);
			}
		}

		private static string ReadString(BinaryReader reader) {
			return reader.ReadBoolean() ? reader.ReadString() : null;
		}
	}
}
