/*
 * A CustomSelectable that adds no behaviour of its own.
 */
namespace BrandNewUI
{
	public class OutlineSelectable : CustomSelectable
	{
	}
}
