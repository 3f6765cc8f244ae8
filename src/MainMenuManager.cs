/*
 * Owns the menu's state and its two screens. Awake creates a single MappingController and calls
 * Init on both screens with this manager plus the ChangeState and Back callbacks. ChangeState
 * hides the current state's screen and shows the new one; Lobby has no screen, so entering it
 * hides both. Games start through TriggerOnStartGameEvent, while CreateLobby asks Steam for a
 * lobby, fills in its data on success and shows the loading screen in fail mode on error.
 */
using System;
using UnityEngine;

using KeyValueStorage;
using Steamworks;
using Tools.MappingInputSystem.NetworkMessaging;
using Transport;
using static BrandNewUI.LobbyServerList;

namespace BrandNewUI
{
	public class MainMenuManager : MonoBehaviour
	{
		[SerializeField] private CreateGame m_CreateGame;
		[SerializeField] private Loading m_Loading;

		/// <summary>
		/// Null until the first ChangeState, and then no screen is shown.
		/// </summary>
		private MenuStateCode? m_State;
		private MenuStateCode? m_PreviousState;

		public event Action<NetManager.HostConfig> OnStartGame;

		public MappingController MappingController { get; private set; }

		private void Awake()
		{
			MappingController = new MappingController();
			m_CreateGame.Init(this, ChangeState, Back);
			m_Loading.Init(this, ChangeState, Back);
		}

		public void ChangeState(MenuStateCode state)
		{
			// The old screen is hidden before the new one is shown. Entering the current state
			// again therefore disables and re-enables the screen, which unregisters and then
			// registers its cancel mapping.
			Screen(m_State)?.gameObject.SetActive(false);
			m_PreviousState = m_State;
			m_State = state;
			Screen(state)?.gameObject.SetActive(true);
		}

		public void Back()
		{
			// Only one step is remembered. For example, going from CreateGame to Loading and then
			// calling Back returns to CreateGame and clears the previous state, so a second Back
			// does nothing.
			if (m_PreviousState == null) return;
			ChangeState(m_PreviousState.Value);
			m_PreviousState = null;
		}

		public string GetUsername()
		{
			return SteamFriends.GetPersonaName();
		}

		public void TriggerOnStartGameEvent(NetManager.HostConfig config)
		{
			m_Loading.SetType(Loading.Type.Simple);
			ChangeState(MenuStateCode.Loading);
			// The state changes first, so handlers of OnStartGame already see the loading screen.
			OnStartGame?.Invoke(config);
		}

		public void CreateLobby(string name, string password, RegionMM region, ServerVisibility visibility, GameMode mode,
			bool friendlyFire, int port, string seed, Action<EResult> done)
		{
			// Friends and Private both give a friends-only lobby.
			var type = visibility == ServerVisibility.Public ? ELobbyType.Public : ELobbyType.FriendsOnly;
			SteamMatchmaking.CreateLobby(type, 8, (result, lobby) =>
			{
				// Lobby data is written only on success.
				if (result == EResult.k_EResultOK)
				{
					SteamMatchmaking.SetLobbyData(lobby, "name", name);
					SteamMatchmaking.SetLobbyData(lobby, "mode", mode.ToString());
					SteamMatchmaking.SetLobbyData(lobby, "friendlyFire", friendlyFire.ToString());
					SteamMatchmaking.SetLobbyData(lobby, "seed", seed);
					SteamMatchmaking.SetLobbyData(lobby, "port", port.ToString());
				}
				else
				{
					m_Loading.SetType(Loading.Type.Fail);
					m_Loading.SetText(result.ToString());
					ChangeState(MenuStateCode.Loading);
				}
				// Called on both paths, after any fail screen is already shown.
				done(result);
			});
		}

		public void CreateLoadLobby(KVSSaveInfo saveInfo, int port, Action<EResult> done)
		{
			CreateLobby(saveInfo.ServerName, saveInfo.ServerPassword, saveInfo.Region, saveInfo.ServerVisibility,
				saveInfo.GameMode, saveInfo.FriendlyFire, port, saveInfo.Seed.ToString(), done);
		}

		private MainMenuUIBehaviour Screen(MenuStateCode? state)
		{
			if (state == MenuStateCode.CreateGame) return m_CreateGame;
			if (state == MenuStateCode.Loading) return m_Loading;
			return null;
		}
	}
}
