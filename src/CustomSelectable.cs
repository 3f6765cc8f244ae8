/*
 * Submit raises Submited with the widget itself, but only while Interactable, which starts out
 * true.
 */
using System;
using UnityEngine;

namespace BrandNewUI
{
	public class CustomSelectable : MonoBehaviour
	{
		public event Action<CustomSelectable> Submited;

		public bool Interactable { get; set; } = true;

		public void Submit()
		{
			if (Interactable)
				Submited?.Invoke(this);
		}
	}
}
