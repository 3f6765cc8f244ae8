/*
 * Drives the setup panel for a new or loaded game: the player picks server name, password, game
 * mode, visibility and friendly fire, then starts. ClearData prepares a fresh game with a random
 * seed. SetSaveData fills the fields from a save and locks the mode choice. Whether m_CurrentSave
 * is set decides if a submit creates a lobby or loads the save. The property setters keep sprites,
 * the button label and input state in step with each value, and a Steam check run from Update sets
 * HasConnection, which limits visibility to Private while offline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using KeyValueStorage;
using Steamworks;
using Tools;
using Tools.MappingInputSystem.NetworkMessaging;
using Transport;
using static BrandNewUI.LobbyServerList;

using Debug = UnityEngine.Debug;
using DateTime = System.DateTime;

namespace BrandNewUI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(CustomSelectableRoot))]
	public class CreateGame : MainMenuUIBehaviour
	{
		// header
		[SerializeField] private Text m_Header;

		// inputs
		[Header("Inputs")]
		[SerializeField] private EditableSelectable m_ServerNameInput;
		[SerializeField] private EditableSelectable m_ServerPasswordInput;
		[SerializeField] private Image m_EyeImage;
		[SerializeField] private Sprite m_EyeDefaultSprite;
		[SerializeField] private Sprite m_EyeSelectedSprite;

		// modes
		[Header("Modes")]
		[SerializeField] private OutlineSelectable m_NormalModeSelectable;
		[SerializeField] private OutlineSelectable m_ExtremeModeSelectable;
		[SerializeField] private Image m_NormalModeImage;
		[SerializeField] private Image m_ExtremeModeImage;
		[SerializeField] private Sprite m_NormalModeDefaultSprite;
		[SerializeField] private Sprite m_ExtremeModeDefaultSprite;
		[SerializeField] private Sprite m_NormalModeSelectedSprite;
		[SerializeField] private Sprite m_ExtremeModeSelectedSprite;

		// server availability
		[Header("Server Availability")]
		[SerializeField] private OutlineSelectable m_PrivateSelectable;
		[SerializeField] private OutlineSelectable m_FriendsSelectable;
		[SerializeField] private OutlineSelectable m_PublicSelectable;
		[SerializeField] private Image m_PrivateImage;
		[SerializeField] private Image m_FriendsImage;
		[SerializeField] private Image m_PublicImage;
		[SerializeField] private Sprite m_PrivateDefaultSprite;
		[SerializeField] private Sprite m_FriendsDefaultSprite;
		[SerializeField] private Sprite m_PublicDefaultSprite;
		[SerializeField] private Sprite m_PrivateSelectedSprite;
		[SerializeField] private Sprite m_FriendsSelectedSprite;
		[SerializeField] private Sprite m_PublicSelectedSprite;

		[Header("Save Information")]
		[SerializeField] private GameObject m_SaveInfoRoot;
		[SerializeField] private Text m_SaveNameText;
		[SerializeField] private Text m_SaveTimeText;
		[SerializeField] private Text m_SaveProgressText;

		// connection
		[Header("Connection")]
		[SerializeField] private GameObject m_NetworkConnectionErrorMessage;

		// ff
		[Header("Friendly Fire")]
		[SerializeField] private Toggle m_FFToggle;

		// buttons
		[Header("Buttons")]
		[SerializeField] private CustomSelectable m_StartButton;
		private Text m_StartButtonText;

		// input hints
		[SerializeField] private KeyHint m_BackHint;
		[SerializeField] private KeyHint m_PadStartHint;

		#region Fields

		// values
		private GameMode m_SelectedGameMode;
		private ServerVisibility m_SelectedVisibility;
		private bool m_ShowPassword;

		private bool m_HasConnection;
		private string m_Seed;

		/// <summary>
		/// Looked up from the start button's children on first read and cached in
		/// m_StartButtonText, so later reads skip the search.
		/// </summary>
		private Text StartButtonText => m_StartButtonText ?? (m_StartButtonText = m_StartButton.GetComponentInChildren<Text>());

		#endregion

		#region Properties

		private GameMode SelectedGameMode
		{
			get => m_SelectedGameMode;
			set
			{
				m_SelectedGameMode = value;
				// EZ highlights the normal-mode sprite and Norm highlights the extreme-mode
				// sprite; any other value leaves both on their default sprites.
				m_NormalModeImage.sprite = value == GameMode.EZ ? m_NormalModeSelectedSprite : m_NormalModeDefaultSprite;
				m_ExtremeModeImage.sprite = value == GameMode.Norm ? m_ExtremeModeSelectedSprite : m_ExtremeModeDefaultSprite;
			}
		}
		private ServerVisibility SelectedVisibility
		{
			get { return m_SelectedVisibility; }
			set
			{
				m_SelectedVisibility = value;
				m_PrivateImage.sprite = value == ServerVisibility.Private ? m_PrivateSelectedSprite : m_PrivateDefaultSprite;
				m_FriendsImage.sprite = value == ServerVisibility.Friends ? m_FriendsSelectedSprite : m_FriendsDefaultSprite;
				m_PublicImage.sprite = value == ServerVisibility.Public ? m_PublicSelectedSprite : m_PublicDefaultSprite;
				// Private starts the game directly, so the label uses the start-game key, while
				// Friends and Public use the create-lobby key; either key goes through T() and is
				// upper-cased.
				StartButtonText.text = (m_SelectedVisibility == ServerVisibility.Private ?
					"MainMenu:Menu:StartGame".T() : "MainMenu:StartGame:CreateLobby".T()).ToUpper();
			}
		}
		private bool ShowPassword
		{
			get => m_ShowPassword;
			set
			{
				m_ShowPassword = value;
				m_EyeImage.sprite = value ? m_EyeSelectedSprite : m_EyeDefaultSprite;
				// Standard shows the typed password and Password masks it, so the eye sprite and
				// the field always agree.
				m_ServerPasswordInput.ContentType = value ? InputField.ContentType.Standard : InputField.ContentType.Password;
			}
		}
		private bool HasConnection
		{
			get => m_HasConnection;
			set
			{
				m_HasConnection = value;
				m_NetworkConnectionErrorMessage.SetActive(!value);
				m_FriendsSelectable.Interactable = value;
				m_PublicSelectable.Interactable = value;
				// Offline, only Private can be used: Friends and Public are disabled and the
				// choice is forced back to Private, which also relabels the start button. Going
				// back online re-enables them but keeps the current choice.
				if (!value) SelectedVisibility = ServerVisibility.Private;
			}
		}
		private KVSSaveInfo m_CurrentSave;
		private MappingSet m_PadQuickStartMappings;

		#endregion

		protected override void OnEnable()
		{
			base.OnEnable();
			// Turned back on each time the panel opens, because OnCreateLobbySubmited turns it off
			// on submit.
			m_StartButton.Interactable = true;
			// m_PadQuickStartMappings is built in Init, so Init must run before the panel is first
			// enabled; OnDisable removes the mapping again.
			Root.MappingController.RegisterMapping(m_PadQuickStartMappings);
		}

		public void ClearData()
		{
			// Range with int bounds never returns int.MaxValue. The seed is kept as a string, e.g.
			// -12345 becomes "-12345", and CreateLobby turns it back into an int with Int32.Parse,
			// so ClearData must run before a new game is created.
			m_Seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue).ToString();
			m_Header.text = "MainMenu:StartGame:NewGame".T();
			SelectedVisibility = ServerVisibility.Private;
			SelectedGameMode = GameMode.EZ;
			m_FFToggle.SetState(true);
			ShowPassword = false;
			m_ServerNameInput.Text = "The Wild Eight Server";
			m_ServerPasswordInput.Text = string.Empty;
			m_SaveInfoRoot.SetActive(false);
			// With no save set, the next submit takes the CreateLobby path instead of LoadGame.
			m_CurrentSave = null;
			// Unlocks the mode buttons that SetSaveData locks.
			m_NormalModeSelectable.Interactable = true;
			m_ExtremeModeSelectable.Interactable = true;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			Root.MappingController.UnregisterMapping(m_PadQuickStartMappings);
		}

		#region Initialization

		public override void Init(MainMenuManager mainMenuManager, Action<MenuStateCode> changeStateAction, Action backAction)
		{
			base.Init(mainMenuManager, changeStateAction, backAction);

			m_BackHint.Init(Root.MappingController);
			m_PadStartHint.Init(Root.MappingController);
			m_ServerNameInput.Init(Root.MappingController);
			m_ServerPasswordInput.Init(Root.MappingController);

			// periodic update
			m_ConnectionChecker = new PeriodicUpdater(() => HasConnection = SteamManager.Initialized && SteamUser.BLoggedOn(), 3);

			// events subscription
			m_StartButton.Submited += OnCreateLobbySubmited;
			m_NormalModeSelectable.Submited += OnNormalModeSubmited;
			m_ExtremeModeSelectable.Submited += OnExtremeModeSubmited;
			m_PrivateSelectable.Submited += OnSoloSubmited;
			m_FriendsSelectable.Submited += OnFriendsSubmited;
			m_PublicSelectable.Submited += OnPublicSubmited;

			// pad start hint
			m_PadQuickStartMappings = new MappingSet("PadQuickStart", new Dictionary<InputAction, Action<InputKeyActionType>>
			{
				[InputAction.Menu] = OnQuickStart
			});
		}

		/// <summary>
		/// Created in Init, so Init must run before the first Update; each check sets HasConnection
		/// to true only when Steam is initialized and the user is logged on.
		/// </summary>
		private PeriodicUpdater m_ConnectionChecker;
		private void Update()
		{
			// check connection
			m_ConnectionChecker.Update();
		}

		private void OnDestroy()
		{
			// Removes the same six handlers that Init subscribes.
			m_StartButton.Submited -= OnCreateLobbySubmited;
			m_NormalModeSelectable.Submited -= OnNormalModeSubmited;
			m_ExtremeModeSelectable.Submited -= OnExtremeModeSubmited;
			m_PrivateSelectable.Submited -= OnSoloSubmited;
			m_FriendsSelectable.Submited -= OnFriendsSubmited;
			m_PublicSelectable.Submited -= OnPublicSubmited;
		}

		#endregion

		#region Events

		public void ShowPasswordToggle()
		{
			ShowPassword = !ShowPassword;
		}

		private void OnExtremeModeSubmited(CustomSelectable selectable)
		{
			// The extreme-mode button selects GameMode.Norm, the same value SelectedGameMode uses
			// to highlight the extreme sprite.
			SelectedGameMode = GameMode.Norm;
		}
		private void OnNormalModeSubmited(CustomSelectable selectable)
		{
			SelectedGameMode = GameMode.EZ;
		}

		private void OnSoloSubmited(CustomSelectable selectable)
		{
			SelectedVisibility = ServerVisibility.Private;
		}
		private void OnFriendsSubmited(CustomSelectable selectable)
		{
			SelectedVisibility = ServerVisibility.Friends;
		}
		private void OnPublicSubmited(CustomSelectable selectable)
		{
			SelectedVisibility = ServerVisibility.Public;
		}

		private void OnCreateLobbySubmited(CustomSelectable selectable)
		{
			// Turned off before starting so further clicks do nothing until OnEnable turns it back
			// on.
			m_StartButton.Interactable = false;
			CreateLobbyOrLoadGame();
		}
		private void OnQuickStart(InputKeyActionType type)
		{
			// Only the Down action type starts the game, so a single press starts it once.
			if (type != InputKeyActionType.Down) return;
			CreateLobbyOrLoadGame();
		}

		private void CreateLobbyOrLoadGame()
		{
			if (m_CurrentSave == null)
				CreateLobby();
			else
				LoadGame();
		}

		public void SetSaveData(KVSSaveInfo saveInfo)
		{
			// Storing the save switches CreateLobbyOrLoadGame to LoadGame until ClearData clears
			// it.
			m_CurrentSave = saveInfo;

			m_Header.text = "MainMenu:StartGame:LoadGame".T();

			m_ServerNameInput.Text = saveInfo.ServerName;
			m_ServerPasswordInput.Text = saveInfo.ServerPassword;
			// The mode comes from the save and the mode buttons are locked below, because LoadGame
			// reads the mode from m_CurrentSave and ignores the panel's choice.
			SelectedGameMode = saveInfo.GameMode;
			SelectedVisibility = saveInfo.ServerVisibility;
			m_FFToggle.SetState(saveInfo.FriendlyFire);

			m_NormalModeSelectable.Interactable = false;
			m_ExtremeModeSelectable.Interactable = false;

			m_SaveInfoRoot.SetActive(true);
			m_SaveNameText.text = saveInfo.ServerName;
			m_SaveTimeText.text = saveInfo.LastWriteTime.ToString();
			// Progress is shown with a percent sign, e.g. 75 becomes "75%".
			m_SaveProgressText.text = $"{saveInfo.Progress}%";
		}

		private void LoadGame()
		{
			Action<EResult> action;
			// For Private the callback does nothing. For Friends or Public it moves to the Lobby
			// state only when the result is k_EResultOK; any other result leaves the menu where it
			// is.
			if (SelectedVisibility == ServerVisibility.Private)
				action = (res) => { };
			else
				action = (res) =>
				{
					if (res == EResult.k_EResultOK)
						ChangeStateAction(MenuStateCode.Lobby);
				};
			// Game ID, seed, characters, player ID, file path, progress and mode are copied from
			// the loaded save. Name, password, visibility and friendly fire come from the panel,
			// and the region is fixed to RegionMM.NA.
			var newSaveInfo = new KVSSaveInfo(m_CurrentSave.GameID, m_ServerNameInput.Text, m_ServerPasswordInput.Text,
				RegionMM.NA, SelectedVisibility, m_CurrentSave.GameMode, m_FFToggle.IsOn,
				m_CurrentSave.Seed, m_CurrentSave.SelectedCharacters, m_CurrentSave.LastWriteTime, m_CurrentSave.PlayerID,
				m_CurrentSave.FilePath, m_CurrentSave.Progress);

			if (HasConnection)
			{
				if (SelectedVisibility == ServerVisibility.Private)
				{
					// Private with Steam online hosts at once under the Steam username, with no
					// lobby.
					var config = new NetManager.HostLoadConfig(newSaveInfo, new DirectServerDirections(), MainMenuManager.GetUsername());
					MainMenuManager.TriggerOnStartGameEvent(config);
				}
				else
				{
					// Friends or Public load through a lobby, passing the fixed argument 8888 and
					// the callback built above.
					MainMenuManager.CreateLoadLobby(newSaveInfo, 8888, action);
				}
			}
			else
			{
				// Offline, the game is hosted directly under the name "Player", whatever the
				// visibility.
				var config = new NetManager.HostLoadConfig(newSaveInfo, new DirectServerDirections(), "Player");
				MainMenuManager.TriggerOnStartGameEvent(config);
			}
		}

		private void CreateLobby()
		{
			Action<EResult> action;
			if (HasConnection)
			{
				// The callback follows the same rule as in LoadGame: it only acts for Friends or
				// Public, and only on k_EResultOK.
				if (SelectedVisibility == ServerVisibility.Private)
					action = (res) => { };
				else
					action = (res) =>
					{
						if (res == EResult.k_EResultOK)
							ChangeStateAction(MenuStateCode.Lobby);
					};
				if (SelectedVisibility == ServerVisibility.Private)
				{
					// Private hosts at once with fresh game info and an empty character map;
					// Int32.Parse turns the stored seed back into an int.
					var newConfig = new NetManager.HostNewConfig(new DirectServerDirections(), MainMenuManager.GetUsername(),
						new KVSGameInfo(m_ServerNameInput.Text, m_ServerPasswordInput.Text, RegionMM.NA,
								SelectedVisibility, SelectedGameMode, m_FFToggle.IsOn, Int32.Parse(m_Seed), new Dictionary<PlayerId, CharacterSelectedInfo>()
								));
					MainMenuManager.TriggerOnStartGameEvent(newConfig);
				}
				else
				MainMenuManager.CreateLobby(m_ServerNameInput.Text, m_ServerPasswordInput.Text, RegionMM.NA, SelectedVisibility, SelectedGameMode, m_FFToggle.IsOn, 8888, m_Seed, action);
			}
			else
			{
				// Offline builds the same config as the Private branch but uses the name "Player".
				var newConfig = new NetManager.HostNewConfig(new DirectServerDirections(), "Player",
							new KVSGameInfo(m_ServerNameInput.Text, m_ServerPasswordInput.Text, RegionMM.NA,
								SelectedVisibility, SelectedGameMode, m_FFToggle.IsOn, Int32.Parse(m_Seed), new Dictionary<PlayerId, CharacterSelectedInfo>()
								));
				MainMenuManager.TriggerOnStartGameEvent(newConfig);
			}
		}

		#endregion
	}
}
