/*
 * The host settings passed with OnStartGame. HostConfig holds the directions and the username;
 * HostNewConfig adds the form's game info and HostLoadConfig adds a save.
 */
using KeyValueStorage;

namespace Transport
{
	public class NetManager
	{
		public abstract class HostConfig
		{
			public DirectServerDirections Directions { get; }
			public string Username { get; }

			protected HostConfig(DirectServerDirections directions, string username)
			{
				Directions = directions;
				Username = username;
			}
		}

		public class HostNewConfig : HostConfig
		{
			public KVSGameInfo GameInfo { get; }

			public HostNewConfig(DirectServerDirections directions, string username, KVSGameInfo gameInfo)
				: base(directions, username)
			{
				GameInfo = gameInfo;
			}
		}

		public class HostLoadConfig : HostConfig
		{
			public KVSSaveInfo SaveInfo { get; }

			/// <summary>
			/// The save comes first here, unlike the order HostNewConfig uses.
			/// </summary>
			public HostLoadConfig(KVSSaveInfo saveInfo, DirectServerDirections directions, string username)
				: base(directions, username)
			{
				SaveInfo = saveInfo;
			}
		}
	}

	public class DirectServerDirections
	{
	}

	public class PlayerId
	{
	}

	public class CharacterSelectedInfo
	{
	}
}
