// Stand-in for the billing screen (system.form.BillingForm) that the dialogs and the coin shop push: the store's
// purchase sheet. There is no store here: on its first frame the screen asks billing (system.billing.MyBilling)
// and takes itself off the stack. Type 3 buys item_: the store answers unpaid, so purchased_ stays false.
// The other types (6: the prices of the items shown, 1: after a shop code) ask the store, which answers nothing.
using kairo.unity.form;

namespace system.form
{
	public class BillingForm : FormBase
	{
		public const int TYPE_PURCHASE = 3;

		public readonly int type_;
		public system.billing.ui.BillingItem item_;
		public bool purchased_;

		public BillingForm(int type) : base(-1) { type_ = type; }

		public override bool Init()
		{
			purchased_ = false;
			system.billing.MyBilling.Record("BillingForm " + type_ + (item_ == null ? string.Empty : " " + item_.productId_));
			return true;
		}

		public override bool Update()
		{
			if (type_ == TYPE_PURCHASE && item_ != null) {
				purchased_ = system.billing.MyBilling.GetInstance().Purchase(item_);
			}
			return Pop();
		}
	}
}
