/*
 * The visibility, mode and region choices shared by the form, the saves and the lobby data.
 */
namespace BrandNewUI
{
	public static class LobbyServerList
	{
		public enum ServerVisibility
		{
			Private,
			Friends,
			Public
		}

		public enum GameMode
		{
			EZ,
			Norm
		}

		public enum RegionMM
		{
			NA
		}
	}
}
