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

/// <summary>
/// Does Unity's part for the main menu: loads the scene, then reads commands, one a line, and runs a
/// frame after each.
/// </summary>
public static class Program
{
	private const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// The menu scene: the stand-in makes the placeholders, this adds what the scene holds beside them.
	/// </summary>
	public static MainMenuManager LoadScene()
	{
		var manager = new GameObject("MainMenu").AddComponent<MainMenuManager>();
		var createGame = Field(manager, "m_CreateGame");
		((Component)Field(createGame, "m_StartButton")).gameObject.AddComponent<Text>();
		SetField(Field(createGame, "m_BackHint"), "m_Action", InputAction.Cancel);
		SetField(Field(createGame, "m_PadStartHint"), "m_Action", InputAction.Menu);
		SetField(Field(Field(manager, "m_Loading"), "m_BackHint"), "m_Action", InputAction.Cancel);
		SetField(Field(Field(createGame, "m_ServerPasswordInput"), "m_InputField"), "contentType", InputField.ContentType.Password);
		return manager;
	}

	/// <summary>
	/// Reads a field, private ones included, as the editor does; null when there is none of that name.
	/// </summary>
	public static object Field(object target, string name)
	{
		return target.GetType().GetField(name, k_Fields)?.GetValue(target);
	}

	public static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, k_Fields).SetValue(target, value);
	}

	public static void Main()
	{
		var manager = LoadScene();
		manager.OnStartGame += config => Console.WriteLine(Describe(config));
		var screens = new[] { (MainMenuUIBehaviour)Field(manager, "m_CreateGame"), (MainMenuUIBehaviour)Field(manager, "m_Loading") };
		Console.WriteLine("commands: steam on NAME | steam off | new | load NAME MODE VISIBILITY FF PROGRESS | click FIELD"
			+ " | type FIELD TEXT | eye | key ACTION TYPE | wait SECONDS | show | line ID");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var seconds = 0f;
			try
			{
				seconds = Run(manager, screens.FirstOrDefault(s => s.gameObject.activeSelf), words);
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("cannot read: " + line);
			}
			Frame(screens, seconds);
		}
	}

	private static void Frame(IEnumerable<MainMenuUIBehaviour> screens, float seconds)
	{
		UnityEngine.Time.deltaTime = seconds;
		foreach (var screen in screens.Where(s => s.gameObject.activeSelf).ToList())
			screen.gameObject.SendMessage("Update");
	}

	/// <summary>
	/// Returns the length of the frame that follows the command.
	/// </summary>
	private static float Run(MainMenuManager manager, MainMenuUIBehaviour shown, string[] words)
	{
		var createGame = (CreateGame)Field(manager, "m_CreateGame");
		switch (words[0])
		{
			case "steam":
				SteamManager.Initialized = SteamUser.LoggedOn = words[1] == "on";
				SteamFriends.PersonaName = words[1] == "on" ? words[2] : string.Empty;
				break;
			case "new":
				createGame.ClearData();
				manager.ChangeState(MenuStateCode.CreateGame);
				break;
			case "load":
				createGame.SetSaveData(new KVSSaveInfo("save-" + words[1], words[1], string.Empty, RegionMM.NA,
					Enum.Parse<ServerVisibility>(words[3], true), Enum.Parse<GameMode>(words[2], true), bool.Parse(words[4]), 1234,
					new Dictionary<PlayerId, CharacterSelectedInfo>(), DateTime.Now, new PlayerId(), words[1] + ".sav", int.Parse(words[5])));
				manager.ChangeState(MenuStateCode.CreateGame);
				break;
			case "click":
				var widget = Widget(shown, words[1]);
				if (widget is KeyHint hint)
					hint.Click();
				else if (widget is CustomSelectable selectable && selectable.Interactable)
					selectable.Submit();
				else if (widget != null)
					Console.WriteLine(words[1] + " takes no click now");
				break;
			case "type":
				if (Widget(shown, words[1]) is EditableSelectable field)
					field.Text = string.Join(" ", words.Skip(2));
				break;
			case "eye":
				if (shown == createGame)
					createGame.ShowPasswordToggle();
				else
					Console.WriteLine("the eye is on the create game screen only");
				break;
			case "key":
				manager.MappingController.Send(Enum.Parse<InputAction>(words[1], true), Enum.Parse<InputKeyActionType>(words[2], true));
				break;
			case "wait":
				return float.Parse(words[1], CultureInfo.InvariantCulture);
			case "show":
				Show(manager, shown);
				break;
			case "line":
				var row = new GameObject("LanguageMenuLine").AddComponent<LanguageMenuLine>();
				SetField(row, "m_LanguageID", int.Parse(words[1]));
				row.Submited += submited => Console.WriteLine("language " + ((LanguageMenuLine)submited).LanguageID);
				row.Submit();
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		return 0;
	}

	private static object Widget(MainMenuUIBehaviour shown, string name)
	{
		var widget = shown == null ? null : Field(shown, name);
		if (widget == null)
			Console.WriteLine($"nothing named {name} on the shown screen");
		return widget;
	}

	private static void Show(MainMenuManager manager, MainMenuUIBehaviour shown)
	{
		if (shown == null)
		{
			Console.WriteLine("state: " + (Field(manager, "m_State") ?? "main menu"));
			if (Field(manager, "m_State") is MenuStateCode.Lobby && SteamMatchmaking.Lobbies.Count > 0)
			{
				var lobby = SteamMatchmaking.Lobbies.Last();
				Console.WriteLine($"lobby {SteamMatchmaking.Lobbies.Count}: {lobby.Type}, " + string.Join(", ", lobby.Data.Select(d => $"{d.Key} {d.Value}")));
			}
			return;
		}
		Console.WriteLine("state: " + shown.GetType().Name);
		foreach (var field in shown.GetType().GetFields(k_Fields).Where(f => f.IsDefined(typeof(SerializeField))))
		{
			var text = Describe(field.GetValue(shown));
			if (text != null)
				Console.WriteLine($"  {field.Name}: {text}");
		}
	}

	private static string Describe(object widget)
	{
		switch (widget)
		{
			case Text text:
				return text.text ?? string.Empty;
			case Image image:
				return "sprite " + image.sprite.name;
			case GameObject gameObject:
				return gameObject.activeSelf ? "active" : "inactive";
			case Toggle toggle:
				return Usable(toggle, toggle.IsOn ? "on" : "off");
			case EditableSelectable field:
				return Usable(field, $"\"{field.Text}\", {((InputField)Field(field, "m_InputField")).contentType}");
			case CustomSelectable selectable:
				return Usable(selectable, selectable.GetComponent<Text>()?.text);
			case RectTransform rect:
				return "rotation z " + rect.localRotation.eulerAngles.z.ToString(CultureInfo.InvariantCulture);
			default:
				return null;
		}
	}

	private static string Usable(CustomSelectable selectable, string text)
	{
		return $"{text} ({(selectable.Interactable ? "" : "not ")}interactable)".TrimStart();
	}

	private static string Describe(NetManager.HostConfig config)
	{
		var info = config is NetManager.HostNewConfig newConfig ? newConfig.GameInfo : ((NetManager.HostLoadConfig)config).SaveInfo;
		var text = $"start {config.GetType().Name}: user {config.Username}, name \"{info.ServerName}\", password \"{info.ServerPassword}\","
			+ $" {info.GameMode}, {info.ServerVisibility}, friendly fire {info.FriendlyFire}, seed {info.Seed}";
		return info is KVSSaveInfo save ? text + $", save {save.GameID} at {save.Progress}%" : text;
	}
}
