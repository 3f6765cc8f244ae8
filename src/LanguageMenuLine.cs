/*
 * Holds a language menu entry's selected mark, flag icon and language ID, set in the Inspector and
 * exposed read-only.
 */
using UnityEngine.UI;

namespace BrandNewUI
{
	public class LanguageMenuLine : OutlineSelectable
	{
		public Image SelectedMark => m_SelectedMark;
		public Image FlagIcon => m_FlagIcon;
		public int LanguageID => m_LanguageID;

		[UnityEngine.SerializeField]
		private Image m_SelectedMark;
		[UnityEngine.SerializeField]
		private Image m_FlagIcon;
		[UnityEngine.SerializeField]
		private int m_LanguageID;
	}
}
