/*
 * Immutable records of a game's settings. KVSGameInfo holds what the create-game form chooses, and
 * KVSSaveInfo adds what a save carries: id, write time, player, file and progress. The
 * constructors only copy their arguments, with no checks, so nulls are accepted. KVSSaveInfo takes
 * the game id first, then the game-info arguments in the base order, then its own fields;
 * positional calls such as Program's "load" must keep that order.
 */
using System;
using System.Collections.Generic;

using Transport;
using static BrandNewUI.LobbyServerList;

namespace KeyValueStorage
{
	public class KVSGameInfo
	{
		public string ServerName { get; }
		public string ServerPassword { get; }
		public RegionMM Region { get; }
		public ServerVisibility ServerVisibility { get; }
		public GameMode GameMode { get; }
		public bool FriendlyFire { get; }
		public int Seed { get; }
		/// <summary>
		/// The dictionary is kept by reference, so later changes made by the caller show through.
		/// </summary>
		public Dictionary<PlayerId, CharacterSelectedInfo> SelectedCharacters { get; }

		public KVSGameInfo(string serverName, string serverPassword, RegionMM region, ServerVisibility serverVisibility,
			GameMode gameMode, bool friendlyFire, int seed, Dictionary<PlayerId, CharacterSelectedInfo> selectedCharacters)
		{
			ServerName = serverName;
			ServerPassword = serverPassword;
			Region = region;
			ServerVisibility = serverVisibility;
			GameMode = gameMode;
			FriendlyFire = friendlyFire;
			Seed = seed;
			SelectedCharacters = selectedCharacters;
		}
	}

	public class KVSSaveInfo : KVSGameInfo
	{
		public string GameID { get; }
		public DateTime LastWriteTime { get; }
		public PlayerId PlayerID { get; }
		public string FilePath { get; }
		/// <summary>
		/// The form shows this as a percentage; 40 becomes "40%" in the tests.
		/// </summary>
		public int Progress { get; }

		public KVSSaveInfo(string gameID, string serverName, string serverPassword, RegionMM region,
			ServerVisibility serverVisibility, GameMode gameMode, bool friendlyFire, int seed,
			Dictionary<PlayerId, CharacterSelectedInfo> selectedCharacters, DateTime lastWriteTime, PlayerId playerID,
			string filePath, int progress)
			: base(serverName, serverPassword, region, serverVisibility, gameMode, friendlyFire, seed, selectedCharacters)
		{
			GameID = gameID;
			LastWriteTime = lastWriteTime;
			PlayerID = playerID;
			FilePath = filePath;
			Progress = progress;
		}
	}
}
