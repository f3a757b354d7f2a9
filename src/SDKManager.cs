namespace sdk {
	public class SDKManager {
		/// <summary>
		/// The base address replays are downloaded from; the game sets it.
		/// </summary>
		public static string PVPDownloadUrl;
	}
}
