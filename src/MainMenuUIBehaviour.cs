/*
 * Base class for the menu screens. Init stores the manager and its callbacks, gives the root the
 * shared controller and builds a cancel mapping. OnEnable registers that mapping and OnDisable
 * removes it, so only screens that are shown react to Cancel. Init has to run before a screen is
 * enabled, because enabling registers the mapping that Init builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Tools.MappingInputSystem.NetworkMessaging;

namespace BrandNewUI
{
	[RequireComponent(typeof(CustomSelectableRoot))]
	public class MainMenuUIBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Looked up on every access rather than cached.
		/// </summary>
		protected CustomSelectableRoot Root => GetComponent<CustomSelectableRoot>();
		protected MainMenuManager MainMenuManager { get; private set; }
		protected Action<MenuStateCode> ChangeStateAction { get; private set; }
		protected Action BackAction { get; private set; }
		protected MappingSet CancelMapping { get; private set; }

		public virtual void Init(MainMenuManager mainMenuManager, Action<MenuStateCode> changeStateAction, Action backAction)
		{
			MainMenuManager = mainMenuManager;
			ChangeStateAction = changeStateAction;
			BackAction = backAction;
			Root.MappingController = mainMenuManager.MappingController;
			CancelMapping = new MappingSet("Cancel", new Dictionary<InputAction, Action<InputKeyActionType>>
			{
				[InputAction.Cancel] = type =>
				{
					// Only a Down press goes back; Hold and Up are ignored.
					if (type == InputKeyActionType.Down)
						BackAction();
				}
			});
		}

		protected virtual void OnEnable()
		{
			Root.MappingController.RegisterMapping(CancelMapping);
		}

		protected virtual void OnDisable()
		{
			Root.MappingController.UnregisterMapping(CancelMapping);
		}
	}
}
