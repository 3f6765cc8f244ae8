/*
 * Click sends the serialized action as a Down press through the controller given to Init, so Init
 * must come first.
 */
using UnityEngine;

using Tools.MappingInputSystem.NetworkMessaging;

namespace BrandNewUI
{
	public class KeyHint : MonoBehaviour
	{
		[SerializeField] private InputAction m_Action;

		private MappingController m_MappingController;

		public void Init(MappingController mappingController)
		{
			m_MappingController = mappingController;
		}

		public void Click()
		{
			m_MappingController.Send(m_Action, InputKeyActionType.Down);
		}
	}
}
