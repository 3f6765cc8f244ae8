/*
 * The states the manager switches between; Lobby has no screen.
 */
namespace BrandNewUI
{
	public enum MenuStateCode
	{
		CreateGame,
		Loading,
		Lobby
	}
}
