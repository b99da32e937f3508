namespace Dratavo.Radium.Localization
{
	/// <summary>
	/// The client's display strings.
	/// </summary>
	public static class L
	{
		public const string Startup_InternetConnection = "Internet Connection";
		public const string Startup_GameDatabase = "Game Database";
		public const string Startup_Plugins = "Plugins";
	}
}
