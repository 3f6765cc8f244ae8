/*
 * xUnit tests of the menu. xUnit creates a new instance for each test, so every test gets a fresh
 * scene from Program.LoadScene and its own list of started configs. Helpers read widgets by
 * serialized field name through reflection, trying the form first and then the loading screen. New
 * sets the Steam sign-in, resets and shows the form, and runs one frame. The Steam state and the
 * lobby list are static, so they carry over between tests; each test sets the sign-in itself
 * through New.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using BrandNewUI;
using KeyValueStorage;
using Steamworks;
using Tools.MappingInputSystem.NetworkMessaging;
using Transport;
using static BrandNewUI.LobbyServerList;

public class MenuTests
{
	private readonly MainMenuManager m_Manager = Program.LoadScene();
	private readonly List<NetManager.HostConfig> m_Started = new List<NetManager.HostConfig>();

	private CreateGame Form => (CreateGame)Program.Field(m_Manager, "m_CreateGame");
	private Loading Loading => (Loading)Program.Field(m_Manager, "m_Loading");
	/// <summary>
	/// The Text that LoadScene added to the start button's object.
	/// </summary>
	private string Label => Widget("m_StartButton").GetComponent<Text>().text;
	/// <summary>
	/// The form's private seed as text, compared with the seed in configs and in lobby data.
	/// </summary>
	private string Seed => (string)Program.Field(Form, "m_Seed");
	private object State => Program.Field(m_Manager, "m_State");
	private InputField.ContentType PasswordType => ((InputField)Program.Field(Widget("m_ServerPasswordInput"), "m_InputField")).contentType;
	/// <summary>
	/// The lobby list only grows, so this is the lobby made most recently by any test.
	/// </summary>
	private static Dictionary<string, string> LobbyData => SteamMatchmaking.Lobbies.Last().Data;

	public MenuTests()
	{
		m_Manager.OnStartGame += m_Started.Add;
	}

	/// <summary>
	/// The widget in that serialized field of the form, else of the loading screen.
	/// </summary>
	private T Widget<T>(string field) => (T)(Program.Field(Form, field) ?? Program.Field(Loading, field));

	/// <summary>
	/// The cast throws if the field holds something other than a CustomSelectable.
	/// </summary>
	private CustomSelectable Widget(string field) => Widget<CustomSelectable>(field);

	/// <summary>
	/// Clicks in the given order, and each one respects Interactable.
	/// </summary>
	private void Click(params string[] fields) => Array.ForEach(fields, field => Widget(field).Submit());

	private string Sprite(string image) => Widget<Image>(image).sprite.name;

	private bool Active(string field) => Widget<GameObject>(field).activeSelf;

	/// <summary>
	/// Goes straight to the controller, so Held and the registered mappings apply.
	/// </summary>
	private void Key(InputAction action, InputKeyActionType type) => m_Manager.MappingController.Send(action, type);

	private void Frame(float seconds) => Program.Frame(m_Manager, seconds);

	private void New(string steamName = null)
	{
		Program.Steam(steamName);
		Form.ClearData();
		m_Manager.ChangeState(MenuStateCode.CreateGame);
		// A three-second frame lets the shown screen's Update react to the sign-in state just set.
		Frame(3);
	}

	[Fact]
	public void NewGameFormIsReset()
	{
		New();
		// A reset form shows the new-game header, the start label, the default server name and a
		// masked password.
		Assert.Equal(("New game", "START GAME", "The Wild Eight Server", InputField.ContentType.Password),
			(Widget<Text>("m_Header").text, Label, Widget<EditableSelectable>("m_ServerNameInput").Text, PasswordType));
		Assert.Equal(("m_NormalModeSelectedSprite", "m_PrivateSelectedSprite"), (Sprite("m_NormalModeImage"), Sprite("m_PrivateImage")));
		// Friendly fire starts on and the save information is hidden.
		Assert.True(Widget<BrandNewUI.Toggle>("m_FFToggle").IsOn && !Active("m_SaveInfoRoot"));
	}

	[Fact]
	public void ModeAndVisibilitySwapSpritesAndLabel()
	{
		New("Alice");
		Click("m_ExtremeModeSelectable", "m_FriendsSelectable");
		// While signed in, picking a visibility other than private turns the label into "CREATE
		// LOBBY".
		Assert.Equal(("m_NormalModeDefaultSprite", "m_ExtremeModeSelectedSprite", "m_FriendsSelectedSprite", "CREATE LOBBY"),
			(Sprite("m_NormalModeImage"), Sprite("m_ExtremeModeImage"), Sprite("m_FriendsImage"), Label));
		Click("m_PrivateSelectable");
		// Going back to private restores the default friends sprite and the start label.
		Assert.Equal(("m_FriendsDefaultSprite", "START GAME"), (Sprite("m_FriendsImage"), Label));
	}

	[Fact]
	public void EyeShowsAndHidesPassword()
	{
		New();
		Form.ShowPasswordToggle();
		// The first toggle unmasks the password and selects the eye sprite; the second reverses
		// both.
		Assert.Equal((InputField.ContentType.Standard, "m_EyeSelectedSprite"), (PasswordType, Sprite("m_EyeImage")));
		Form.ShowPasswordToggle();
		Assert.Equal((InputField.ContentType.Password, "m_EyeDefaultSprite"), (PasswordType, Sprite("m_EyeImage")));
	}

	[Fact]
	public void ConnectionCheckRunsEveryThreeSeconds()
	{
		New("Alice");
		Click("m_PublicSelectable");
		Program.Steam(null);
		// New already ran a three-second frame. After signing out, 2.9 seconds is not yet enough
		// for another check, so the label is unchanged.
		Frame(2.9f);
		Assert.Equal("CREATE LOBBY", Label);
		Frame(0.1f);
		// The extra 0.1 seconds triggers the check: the error is shown, the non-private choices
		// are locked and the label goes back to start.
		Assert.Equal((true, false, false, "START GAME"), (Active("m_NetworkConnectionErrorMessage"),
			Widget("m_FriendsSelectable").Interactable, Widget("m_PublicSelectable").Interactable, Label));
		Program.Steam("Alice");
		Frame(3);
		// Signing in again clears the error and unlocks the choices, but the label stays on start.
		Assert.Equal((false, true, true, "START GAME"), (Active("m_NetworkConnectionErrorMessage"),
			Widget("m_FriendsSelectable").Interactable, Widget("m_PublicSelectable").Interactable, Label));
	}

	[Fact]
	public void PrivateGameStartsOnceAsPlayerOrSteamName()
	{
		New();
		Widget<EditableSelectable>("m_ServerNameInput").Text = "Camp";
		Widget<EditableSelectable>("m_ServerPasswordInput").Text = "secret";
		// The start button is clicked twice, and the asserts below expect exactly one start.
		Click("m_ExtremeModeSelectable", "m_FFToggle", "m_StartButton", "m_StartButton");
		var config = Assert.IsType<NetManager.HostNewConfig>(Assert.Single(m_Started));
		var info = config.GameInfo;
		// When signed out the username is "Player". Friendly fire is false because the click
		// turned the default off, and the mode is the one asserted despite the extreme click.
		Assert.Equal(("Player", "Camp", "secret", GameMode.Norm, false, Seed),
			(config.Username, info.ServerName, info.ServerPassword, info.GameMode, info.FriendlyFire, info.Seed.ToString()));

		New("Alice");
		Assert.True(Widget("m_StartButton").Interactable);
		// Menu Up does not start a game; only Menu Down does.
		Key(InputAction.Menu, InputKeyActionType.Up);
		Assert.Single(m_Started);
		Key(InputAction.Menu, InputKeyActionType.Down);
		Assert.Equal("Alice", m_Started.Last().Username);
	}

	[Fact]
	public void LobbyIsMadeOrRefused()
	{
		New("Alice");
		Click("m_PublicSelectable", "m_ExtremeModeSelectable", "m_FFToggle", "m_StartButton");
		// A public game while signed in makes a public lobby instead of starting.
		Assert.Equal((MenuStateCode.Lobby, ELobbyType.Public), (State, SteamMatchmaking.Lobbies.Last().Type));
		Assert.Equal(new[] { "The Wild Eight Server", "Norm", "False", Seed, "8888" }, LobbyData.Values);
		// Making a lobby does not raise OnStartGame.
		Assert.Empty(m_Started);

		New("Alice");
		Click("m_FriendsSelectable");
		Program.Steam(null);
		Click("m_StartButton");
		// Signing out after choosing friends makes the lobby fail: the loading screen shows the
		// result name, the fail sprite and the key hint row.
		Assert.Equal(("k_EResultNoConnection", "m_FailSprite", true), (Widget<Text>("m_MainText").text, Sprite("m_MainImage"), Active("m_KeyHintRoot")));
		((KeyHint)Program.Field(Loading, "m_BackHint")).Click();
		// The back hint sends Cancel and returns to the form; the extra Cancel checks that the
		// form stays shown and usable.
		Key(InputAction.Cancel, InputKeyActionType.Down);
		Assert.True(Form.gameObject.activeSelf && Widget("m_StartButton").Interactable);
	}

	[Fact]
	public void SaveFillsFormAndHostsWithItsOwnModeAndSeed()
	{
		// A public save in Norm mode with seed 77 and progress 40.
		var save = new KVSSaveInfo("id7", "Camp", "pw", RegionMM.NA, ServerVisibility.Public, GameMode.Norm, false, 77,
			new Dictionary<PlayerId, CharacterSelectedInfo>(), DateTime.Now, new PlayerId(), "camp.sav", 40);
		New();
		Form.SetSaveData(save);
		// A loaded save switches the header, shows the save's name and progress and locks both
		// mode choices.
		Assert.Equal(("Load game", "Camp", "40%", true, false, false), (Widget<Text>("m_Header").text, Widget<Text>("m_SaveNameText").text,
			Widget<Text>("m_SaveProgressText").text, Active("m_SaveInfoRoot"), Widget("m_NormalModeSelectable").Interactable, Widget("m_ExtremeModeSelectable").Interactable));
		Widget<EditableSelectable>("m_ServerNameInput").Text = "Camp 2";
		Click("m_StartButton");
		var hosted = Assert.IsType<NetManager.HostLoadConfig>(Assert.Single(m_Started)).SaveInfo;
		// The hosted save keeps its id, mode, seed and progress but takes the edited server name.
		Assert.Equal(("id7", "Camp 2", GameMode.Norm, 77, 40), (hosted.GameID, hosted.ServerName, hosted.GameMode, hosted.Seed, hosted.Progress));

		New("Alice");
		Form.SetSaveData(save);
		Click("m_StartButton");
		// When signed in, the public save makes a lobby with the save's name and its seed as text.
		Assert.Equal((MenuStateCode.Lobby, "Camp", "77"), (State, LobbyData["name"], LobbyData["seed"]));
	}

	[Fact]
	public void LoadingSpinsWhenSimpleAndBindsBackOnlyInFail()
	{
		New("Alice");
		Click("m_FriendsSelectable");
		Program.Steam(null);
		Click("m_StartButton");
		Frame(1);
		// The fail screen does not turn the image.
		Assert.Equal(0, Widget<RectTransform>("m_LoadingImageRect").localRotation.eulerAngles.z);
		// This Cancel leaves the fail screen before the next case.
		Key(InputAction.Cancel, InputKeyActionType.Down);
		New();
		Click("m_StartButton");
		Frame(0.25f);
		// Signed out with the private default, the game starts and the simple loading screen turns
		// its image during a quarter-second frame.
		Assert.Equal(235, Widget<RectTransform>("m_LoadingImageRect").localRotation.eulerAngles.z, 3);
		Assert.Equal(("m_LoadingSprite", "Loading", false), (Sprite("m_MainImage"), Widget<Text>("m_MainText").text, Active("m_KeyHintRoot")));
		Key(InputAction.Cancel, InputKeyActionType.Down);
		// In simple mode Cancel does not leave the loading screen.
		Assert.True(Loading.gameObject.activeSelf);
	}

	[Fact]
	public void HintSendsItsKeyUnlessAFieldIsEdited()
	{
		New();
		// The first submit starts editing, and the held controller drops the hint's press.
		Click("m_ServerNameInput");
		Widget<KeyHint>("m_PadStartHint").Click();
		Assert.Empty(m_Started);
		// The second submit ends editing, so the next press gets through.
		Click("m_ServerNameInput");
		Widget<KeyHint>("m_PadStartHint").Click();
		Assert.Single(m_Started);
	}

	[Fact]
	public void LanguageRowReportsItsIdWhileInteractable()
	{
		var row = new GameObject("row").AddComponent<LanguageMenuLine>();
		Program.SetField(row, "m_LanguageID", 3);
		var reported = new List<int>();
		row.Submited += submited => reported.Add(((LanguageMenuLine)submited).LanguageID);
		row.Submit();
		row.Interactable = false;
		row.Submit();
		// Only the submit made while interactable reports the id.
		Assert.Equal(new[] { 3 }, reported);
	}
}
