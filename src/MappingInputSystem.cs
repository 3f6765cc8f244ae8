/*
 * MappingController keeps its registered sets in order. Send passes the press type to each set
 * that maps the action, and while Held is true every press is dropped. A set registered twice
 * fires twice, and Remove takes out only one copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tools.MappingInputSystem.NetworkMessaging
{
	public enum InputAction
	{
		Menu,
		Cancel
	}

	public enum InputKeyActionType
	{
		Down,
		Hold,
		Up
	}

	public class MappingSet
	{
		public string Name { get; }
		public Dictionary<InputAction, Action<InputKeyActionType>> Mappings { get; }

		public MappingSet(string name, Dictionary<InputAction, Action<InputKeyActionType>> mappings)
		{
			Name = name;
			Mappings = mappings;
		}
	}

	public class MappingController
	{
		private readonly List<MappingSet> m_Sets = new List<MappingSet>();

		public bool Held { get; set; }

		public void RegisterMapping(MappingSet set)
		{
			m_Sets.Add(set);
		}

		public void UnregisterMapping(MappingSet set)
		{
			m_Sets.Remove(set);
		}

		public void Send(InputAction action, InputKeyActionType type)
		{
			if (Held) return;
			// The copy lets a handler register or unregister sets while the loop runs, for example
			// Back switching screens. A set registered during the loop does not get that same
			// press.
			foreach (var set in m_Sets.ToList())
				if (set.Mappings.TryGetValue(action, out var handler))
					handler(type);
		}
	}
}
