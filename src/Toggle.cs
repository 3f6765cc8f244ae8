/*
 * Every accepted submit flips IsOn; SetState sets it without raising Submited.
 */
namespace BrandNewUI
{
	public class Toggle : CustomSelectable
	{
		public bool IsOn { get; private set; }

		public void SetState(bool isOn)
		{
			IsOn = isOn;
		}

		private void Awake()
		{
			Submited += a => IsOn = !IsOn;
		}
	}
}
