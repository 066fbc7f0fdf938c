// Stand-in for the in-app billing service (system.billing.MyBilling, system.billing.ui.*): there is no store here.
// Every purchase answers unpaid, no payment is ever confirmed (ApplyTask.Enable() is false), and the store gives no
// price ("" : the game shows "￥---"). Every call is recorded in MyBilling.Calls.
using System.Collections.Generic;

namespace system.billing.ui
{
	// An item of the store: a number (MyBilling.GetItem(int)) or a product id such as "item_<price>_case0".
	public class BillingItem
	{
		public readonly int id_;
		public readonly string productId_;

		public BillingItem(int id, string productId)
		{
			id_ = id;
			productId_ = productId;
		}

		// The price text the store gives for the item; the store answers none here.
		public string GetPrice() { return string.Empty; }

		public string GetProductId() { return productId_; }
	}

	// A purchase to apply in the game (a product id, e.g. a gift from a shop code), once the store confirms payment.
	public class ApplyTask
	{
		public readonly string productId_;

		public ApplyTask(string productId) { productId_ = productId; }

		// Whether the store confirms this purchase as paid: never.
		public bool Enable() { return MyBilling.GetInstance().IsPaid(productId_); }
	}

	public class BillingManager
	{
		private readonly List<ApplyTask> tasks_ = new List<ApplyTask>();

		public static BillingManager GetInstance() { return MyBilling.GetInstance(); }

		public void AddApplyTask(ApplyTask task)
		{
			MyBilling.Record("AddApplyTask " + task.productId_);
			lock (tasks_) {
				tasks_.Add(task);
			}
		}

		// Applies the pending purchases the store confirms as paid; unpaid ones are dropped. None is ever paid here.
		public void UpdateApplyTask(bool save)
		{
			MyBilling.Record("UpdateApplyTask " + save);
			lock (tasks_) {
				tasks_.RemoveAll(t => !t.Enable());
			}
		}
	}
}

namespace system.billing
{
	using system.billing.ui;

	public class MyBilling : BillingManager
	{
		private static readonly MyBilling instance_ = new MyBilling();

		// Every call asked of billing, oldest first (tests read it).
		public static readonly List<string> Calls = new List<string>();

		private readonly Dictionary<string, BillingItem> items_ = new Dictionary<string, BillingItem>();

		public static new MyBilling GetInstance() { return instance_; }

		internal static void Record(string call) { lock (Calls) { Calls.Add(call); } }

		private BillingItem Item(int id, string productId)
		{
			lock (items_) {
				if (!items_.TryGetValue(productId, out BillingItem item)) {
					item = new BillingItem(id, productId);
					items_[productId] = item;
				}
				return item;
			}
		}

		public BillingItem GetItem(int id) { return Item(id, id.ToString()); }

		public BillingItem GetItem(string productId) { return Item(-1, productId); }

		// Asks the store to buy the item: the store answers unpaid.
		public bool Purchase(BillingItem item)
		{
			Record("Purchase " + (item == null ? "null" : item.productId_));
			return IsPaid(item == null ? null : item.productId_);
		}

		// Whether the store holds a payment for the product: it holds none.
		public bool IsPaid(string productId) { return false; }
	}
}
