/*
 * Runs the main menu from the console. LoadScene builds the menu, then uses reflection to fill in
 * the pieces that placeholders leave blank: the start button's label, the key hints' actions and
 * the masked password field. Main hands each input line, split into words, to Run together with
 * the screen that is currently active. After every line it runs one Frame, which sets
 * Time.deltaTime and sends Update to each active screen; the frame lasts zero seconds unless the
 * command was "wait". Field, SetField and Frame are also used by the tests, and Steam sets the
 * static sign-in state that both of them read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

using BrandNewUI;
using KeyValueStorage;
using Steamworks;
using Tools.MappingInputSystem.NetworkMessaging;
using Transport;
using static BrandNewUI.LobbyServerList;

public static class Program
{
	/// <summary>
	/// Type.GetField with these flags finds public fields of base types but not their private ones,
	/// so a lookup must be made on the type that declares a private field.
	/// </summary>
	private const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// The stand-in makes the scene's placeholders; this adds what the scene holds beside them.
	/// </summary>
	public static MainMenuManager LoadScene()
	{
		// AddComponent runs the manager's Awake straight away, which calls Init on both screens,
		// so the serialized screen fields have to be filled before that happens.
		var manager = new GameObject("MainMenu").AddComponent<MainMenuManager>();
		var createGame = Field(manager, "m_CreateGame");
		((Component)Field(createGame, "m_StartButton")).gameObject.AddComponent<Text>();
		// An unset enum field holds its first value, Menu, so without this line the back hint
		// would send Menu rather than Cancel.
		SetField(Field(createGame, "m_BackHint"), "m_Action", InputAction.Cancel);
		SetField(Field(createGame, "m_PadStartHint"), "m_Action", InputAction.Menu);
		SetField(Field(Field(manager, "m_Loading"), "m_BackHint"), "m_Action", InputAction.Cancel);
		// The password field starts masked; the eye command switches it between masked and plain.
		SetField(Field(Field(createGame, "m_ServerPasswordInput"), "m_InputField"), "contentType", InputField.ContentType.Password);
		return manager;
	}

	/// <summary>
	/// Reads a field, private ones included, as the editor does; null when there is none of that name.
	/// </summary>
	public static object Field(object target, string name)
	{
		// A field that exists but holds null also gives null, so the two cases cannot be told
		// apart here.
		return target.GetType().GetField(name, k_Fields)?.GetValue(target);
	}

	public static void SetField(object target, string name, object value)
	{
		// Unlike Field, an unknown name is not tolerated: GetField gives null and the SetValue
		// call throws a NullReferenceException.
		target.GetType().GetField(name, k_Fields).SetValue(target, value);
	}

	public static void Main()
	{
		var manager = LoadScene();
		manager.OnStartGame += config => Console.WriteLine(Describe(config));
		Console.WriteLine("Main menu loaded; type commands (README.md), one a line.");
		string line;
		// ReadLine gives null at the end of input, which ends the loop.
		while ((line = Console.ReadLine()) != null)
		{
			// Reset for each line, so a command that fails or is not "wait" is still followed by a
			// frame of zero seconds.
			var seconds = 0f;
			try
			{
				// RemoveEmptyEntries collapses runs of spaces. An empty line gives no words, so
				// words[0] throws IndexOutOfRangeException, which is reported as "cannot read".
				seconds = Run(manager, Screens(manager).FirstOrDefault(s => s.gameObject.activeSelf), line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("cannot read: " + line);
			}
			Frame(manager, seconds);
		}
	}

	public static void Frame(MainMenuManager manager, float seconds)
	{
		Time.deltaTime = seconds;
		// ToList takes a snapshot first. Without it, a screen switched on by an earlier Update in
		// the same pass would also get an Update in this frame.
		foreach (var screen in Screens(manager).Where(s => s.gameObject.activeSelf).ToList())
			screen.gameObject.SendMessage("Update");
	}

	public static void Steam(string name)
	{
		// A null name means the client is neither initialized nor logged on, and the Steam calls
		// then fail with no connection.
		SteamManager.Initialized = SteamUser.LoggedOn = name != null;
		SteamFriends.PersonaName = name;
	}

	private static MainMenuUIBehaviour[] Screens(MainMenuManager manager)
	{
		// The order matters: Main takes the first active screen, so the form wins if both are
		// active.
		return new[] { (MainMenuUIBehaviour)Field(manager, "m_CreateGame"), (MainMenuUIBehaviour)Field(manager, "m_Loading") };
	}

	private static float Run(MainMenuManager manager, MainMenuUIBehaviour shown, string[] words)
	{
		var createGame = (CreateGame)Field(manager, "m_CreateGame");
		// The widget is the shown screen's field named by the second word. It is null when no
		// screen is shown, when there is no second word or when no field has that name; "click"
		// and "type" then fall through to the default case.
		var widget = words.Length > 1 && shown != null ? Field(shown, words[1]) : null;
		switch (words[0])
		{
			case "steam":
				// "steam on NAME" signs in as NAME. Any other second word signs out, and "steam
				// on" without a name throws and is reported as unreadable.
				Steam(words[1] == "on" ? words[2] : null);
				break;
			case "new":
				createGame.ClearData();
				manager.ChangeState(MenuStateCode.CreateGame);
				break;
			case "load":
				// Usage is "load NAME MODE VISIBILITY FRIENDLYFIRE PROGRESS", with the enum names
				// matched without regard to case. For example, "load Camp norm public false 40"
				// gives GameID "save-Camp", file "Camp.sav", an empty password, seed 1234 and
				// progress 40.
				createGame.SetSaveData(new KVSSaveInfo("save-" + words[1], words[1], string.Empty, RegionMM.NA,
					Enum.Parse<ServerVisibility>(words[3], true), Enum.Parse<GameMode>(words[2], true), bool.Parse(words[4]), 1234,
					new Dictionary<PlayerId, CharacterSelectedInfo>(), DateTime.Now, new PlayerId(), words[1] + ".sav", int.Parse(words[5])));
				manager.ChangeState(MenuStateCode.CreateGame);
				break;
			// A KeyHint is not a CustomSelectable, so the two click cases never compete. Submit
			// does nothing while the widget is not interactable.
			case "click" when widget is KeyHint hint:
				hint.Click();
				break;
			case "click" when widget is CustomSelectable selectable:
				selectable.Submit();
				break;
			case "type" when widget is EditableSelectable field:
				// The remaining words are joined with single spaces, so "type m_ServerNameInput My
				// Camp" sets "My Camp".
				field.Text = string.Join(" ", words.Skip(2));
				break;
			// This only works while the form is the shown screen; otherwise the command reaches
			// the default case.
			case "eye" when shown == createGame:
				createGame.ShowPasswordToggle();
				break;
			case "key":
				// This takes the same path as a hint click, so a held controller and the
				// registered mappings both apply.
				manager.MappingController.Send(Enum.Parse<InputAction>(words[1], true), Enum.Parse<InputKeyActionType>(words[2], true));
				break;
			case "wait":
				// The invariant culture reads "0.5" the same way in every locale. Main passes the
				// value to Frame.
				return float.Parse(words[1], CultureInfo.InvariantCulture);
			case "show":
				Show(manager, shown);
				break;
			case "line":
				// The row is built on its own, outside the menu. Its id is set by reflection, and
				// it is submitted once.
				var row = new GameObject("LanguageMenuLine").AddComponent<LanguageMenuLine>();
				SetField(row, "m_LanguageID", int.Parse(words[1]));
				row.Submited += submited => Console.WriteLine("language " + ((LanguageMenuLine)submited).LanguageID);
				row.Submit();
				break;
			default:
				Console.WriteLine("nothing to do for: " + string.Join(" ", words));
				break;
		}
		return 0;
	}

	private static void Show(MainMenuManager manager, MainMenuUIBehaviour shown)
	{
		// The state is null before the first ChangeState and is printed as "main menu".
		var state = Field(manager, "m_State");
		Console.WriteLine("state: " + (state ?? "main menu"));
		if (state is MenuStateCode.Lobby && SteamMatchmaking.Lobbies.Count > 0)
			Console.WriteLine($"lobby: {SteamMatchmaking.Lobbies.Last().Type}, " + string.Join(", ", SteamMatchmaking.Lobbies.Last().Data));
		// Only [SerializeField] fields are listed; no screen shown gives an empty list.
		foreach (var field in shown?.GetType().GetFields(k_Fields).Where(f => f.IsDefined(typeof(SerializeField))) ?? new FieldInfo[0])
		{
			var value = field.GetValue(shown);
			// Toggle and EditableSelectable derive from CustomSelectable, so they must come before
			// its arm, which would otherwise catch them.
			var text = value switch
			{
				Text label => label.text,
				Image image => "sprite " + image.sprite?.name,
				GameObject gameObject => gameObject.activeSelf ? "active" : "inactive",
				Toggle toggle => toggle.IsOn ? "on" : "off",
				EditableSelectable input => $"\"{input.Text}\", {((InputField)Field(input, "m_InputField")).contentType}",
				CustomSelectable selectable => selectable.GetComponent<Text>()?.text,
				RectTransform rect => "rotation z " + rect.localRotation.eulerAngles.z.ToString(CultureInfo.InvariantCulture),
				_ => "-"
			};
			if (value is CustomSelectable { Interactable: false })
				text += " (not interactable)";
			// Sprite fields are left out because their names already appear through the Image
			// lines, and hints would only print "-".
			if (!(value is Sprite || value is KeyHint))
				Console.WriteLine($"  {field.Name}: {text}");
		}
	}

	private static string Describe(NetManager.HostConfig config)
	{
		// A HostNewConfig gives its game info. Any other config is cast to HostLoadConfig, and
		// that cast throws for any further kind.
		var info = (config as NetManager.HostNewConfig)?.GameInfo ?? ((NetManager.HostLoadConfig)config).SaveInfo;
		return $"start {config.GetType().Name}: user {config.Username}, name \"{info.ServerName}\", password \"{info.ServerPassword}\", "
			+ $"{info.GameMode}, {info.ServerVisibility}, friendly fire {info.FriendlyFire}, seed {info.Seed}"
			+ (info is KVSSaveInfo save ? $", save {save.GameID} at {save.Progress}%" : string.Empty);
	}
}
