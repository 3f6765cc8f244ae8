/*
 * T looks up English text by key and gives back the key itself when it is unknown. PeriodicUpdater
 * runs its action once for each period of accumulated Time.deltaTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tools
{
	public static class Translation
	{
		private static readonly Dictionary<string, string> s_English = new Dictionary<string, string>
		{
			["MainMenu:Menu:StartGame"] = "Start game",
			["MainMenu:StartGame:CreateLobby"] = "Create lobby",
			["MainMenu:StartGame:NewGame"] = "New game",
			["MainMenu:StartGame:LoadGame"] = "Load game",
			["Interface:Loading"] = "Loading"
		};

		public static string T(this string key)
		{
			return s_English.TryGetValue(key, out var text) ? text : key;
		}
	}

	public class PeriodicUpdater
	{
		private readonly Action m_Action;
		private readonly float m_Period;
		private float m_Elapsed;

		public PeriodicUpdater(Action action, float period)
		{
			m_Action = action;
			m_Period = period;
			// Starting full makes the first Update fire immediately.
			m_Elapsed = period;
		}

		public void Update()
		{
			m_Elapsed += Time.deltaTime;
			if (m_Elapsed < m_Period) return;
			// Any overshoot is dropped. With a period of 3, frames of 2 and then 2 fire once, and
			// counting starts again from 0, not from 1.
			m_Elapsed = 0;
			m_Action();
		}
	}
}
