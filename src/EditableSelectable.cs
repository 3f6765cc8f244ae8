using UnityEngine;
using UnityEngine.UI;

using Tools.MappingInputSystem.NetworkMessaging;

namespace BrandNewUI
{
	/// <summary>
	/// A submit starts editing and the next one ends it; while editing, the menu keys are held.
	/// </summary>
	public class EditableSelectable : CustomSelectable
	{
		[SerializeField] private InputField m_InputField;

		private MappingController m_MappingController;
		private bool m_Editing;

		public string Text
		{
			get => m_InputField.text;
			set => m_InputField.text = value;
		}
		public InputField.ContentType ContentType
		{
			set => m_InputField.contentType = value;
		}

		public void Init(MappingController mappingController)
		{
			m_MappingController = mappingController;
		}

		private void Awake()
		{
			Submited += a => m_MappingController.Held = m_Editing = !m_Editing;
		}
	}
}
