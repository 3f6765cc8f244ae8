using System;
using System.Collections.Generic;
using UnityEngine;

using Tools.MappingInputSystem.NetworkMessaging;

namespace BrandNewUI
{
	/// <summary>
	/// The base of the menu screens. Init must run before the first enable, as it hands over the
	/// manager's MappingController and makes the cancel mapping.
	/// </summary>
	[RequireComponent(typeof(CustomSelectableRoot))]
	public class MainMenuUIBehaviour : MonoBehaviour
	{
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
				[InputAction.Cancel] = OnCancel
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

		private void OnCancel(InputKeyActionType type)
		{
			if (type == InputKeyActionType.Down)
				BackAction();
		}
	}
}
