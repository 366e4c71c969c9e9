/*
 * Pairs a CheckOut with a Product so the license reply can read checkout fields and pass code
 * together.
 */
namespace LANVERIX.Models
{
	public class CheckOutTag
	{
		public CheckOut CheckOut { get; private set; }
		public Product Product { get; private set; }

		public CheckOutTag(CheckOut checkOut, Product product)
		{
			this.CheckOut = checkOut;
			this.Product = product;
		}
	}
}
