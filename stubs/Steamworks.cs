// Stand-in for Steamworks.NET and the Steam client (sign-in and lobbies), which are not rebuilt here.
// Its state is plain static data that the host (example, tests) sets; by default the client is not running.
using System;
using System.Collections.Generic;

public static class SteamManager
{
	public static bool Initialized { get; set; }
}

namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK,
		k_EResultNoConnection
	}

	public enum ELobbyType
	{
		FriendsOnly,
		Public
	}

	public static class SteamUser
	{
		public static bool LoggedOn { get; set; }

		public static bool BLoggedOn() => LoggedOn;
	}

	public static class SteamFriends
	{
		public static string PersonaName { get; set; }

		public static string GetPersonaName() => PersonaName;
	}

	public static class SteamMatchmaking
	{
		/// <summary>
		/// The lobbies made so far; a lobby's id is its position in the list plus one.
		/// </summary>
		public static readonly List<(ELobbyType Type, Dictionary<string, string> Data)> Lobbies = new List<(ELobbyType, Dictionary<string, string>)>();

		public static void CreateLobby(ELobbyType type, int maxMembers, Action<EResult, ulong> done)
		{
			if (!SteamManager.Initialized || !SteamUser.BLoggedOn())
			{
				done(EResult.k_EResultNoConnection, 0);
				return;
			}
			Lobbies.Add((type, new Dictionary<string, string>()));
			done(EResult.k_EResultOK, (ulong)Lobbies.Count);
		}

		public static void SetLobbyData(ulong lobby, string key, string value)
		{
			Lobbies[(int)lobby - 1].Data[key] = value;
		}
	}
}
