using System;
using UnityEngine;

namespace BrandNewUI
{
	public class CustomSelectable : MonoBehaviour
	{
		public event Action<CustomSelectable> Submited;

		public bool Interactable { get; set; } = true;

		/// <summary>
		/// The host's click or the pad's submit.
		/// </summary>
		public void Submit()
		{
			if (Interactable)
				Submited?.Invoke(this);
		}
	}
}
