/*
 * Holds the menu's shared MappingController, which MainMenuUIBehaviour.Init sets.
 */
using UnityEngine;

using Tools.MappingInputSystem.NetworkMessaging;

namespace BrandNewUI
{
	public class CustomSelectableRoot : MonoBehaviour
	{
		public MappingController MappingController { get; set; }
	}
}
