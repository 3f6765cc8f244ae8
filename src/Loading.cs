/*
 * Shows a loading panel in one of two states. Simple spins the loading image each frame; Fail
 * shows the failure sprite and the back hint. OnEnable reads m_Type, so SetType must run before
 * the panel is enabled for the cancel mapping to be registered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Tools;
using Tools.MappingInputSystem.NetworkMessaging;
using Debug = UnityEngine.Debug;

namespace BrandNewUI
{
	public class Loading : MainMenuUIBehaviour
	{
		public enum Type
		{
			Simple,
			Fail
		}

		[SerializeField] private GameObject m_KeyHintRoot;
		[SerializeField] private KeyHint m_BackHint;

		[SerializeField] private RectTransform m_LoadingImageRect;
		[SerializeField] private Image m_MainImage;
		[SerializeField] private Text m_MainText;

		[SerializeField] private Sprite m_LoadingSprite;
		[SerializeField] private Sprite m_FailSprite;

		private Type m_Type;

		public void SetText(string text)
		{
			m_MainText.text = text;
		}
		public void SetType(Type type)
		{
			m_Type = type;
			// The text is reset to the loading key, so SetText must be called after SetType to
			// show custom text.
			m_MainText.text = "Interface:Loading".T();
			m_MainImage.sprite = m_Type == Type.Simple ? m_LoadingSprite : m_FailSprite;
			// Rotation is reset so a Fail sprite is shown upright rather than at the last spin
			// angle.
			m_LoadingImageRect.localRotation = Quaternion.identity;
			m_KeyHintRoot.SetActive(type == Type.Fail);
		}

		public override void Init(MainMenuManager mainMenuManager, Action<MenuStateCode> changeStateAction, Action backAction)
		{
			base.Init(mainMenuManager, changeStateAction, backAction);
			m_BackHint.Init(Root.MappingController);
		}

		protected override void OnEnable()
		{
			// Registers cancel only in the Fail state; OnDisable removes it whatever the state.
			if (Root.MappingController != null && m_Type == Type.Fail)
				Root.MappingController.RegisterMapping(CancelMapping);
		}
		protected override void OnDisable()
		{
			if(Root.MappingController != null)
				Root.MappingController.UnregisterMapping(CancelMapping);
		}

		#region Behaviour

		private void Update()
		{
			if (m_Type != Type.Simple) return;
			var euler = m_LoadingImageRect.localRotation.eulerAngles;
			// Turns at 500 degrees per second clockwise, since z decreases; at 60 fps each frame
			// subtracts about 8.3 degrees.
			m_LoadingImageRect.localRotation = Quaternion.Euler(euler.x, euler.y, euler.z - Time.deltaTime * 500f);
		}

		#endregion
	}
}
