/*
 * 収支記録: income and expense by type, kept for the day, the month and the year, plus the profit
 * of each month of the year for the monthly report's graph. AddIncome and AddExpense add to all
 * three periods; the clock resets each period when it ends (GameForm.ProgressTime).
 */
using java.io;
using kairo.unity.util;

namespace game
{
	public enum BalanceRecordPeriod
	{
		Daily,
		Monthly,
		Yearly
	}

	/// <summary> The rows of the balance report: 建筑, 车辆, 人材, 投资, 事件. </summary>
	public enum BalanceRecordType
	{
		Building,
		Car,
		Staff,
		Investment,
		Event
	}

	public class BalanceRecordManager
	{
		public const int PERIOD_NUM = 3;

		public const int TYPE_NUM = 5;

		public const int MONTH_NUM = 12;

		private static BalanceRecordManager instance_ = new BalanceRecordManager();

		/// <summary> [period][type] </summary>
		private long[][] incomes_;

		private long[][] expenses_;

		/// <summary> Profit of each month of the year. </summary>
		private int[] profits_;

		private BalanceRecordManager()
		{
			Init();
		}

		public static BalanceRecordManager GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			incomes_ = ext.util.Lib.CreateDoubleArray<long>(PERIOD_NUM, TYPE_NUM, 0L);
			expenses_ = ext.util.Lib.CreateDoubleArray<long>(PERIOD_NUM, TYPE_NUM, 0L);
			profits_ = new int[MONTH_NUM];
		}

		public void AddIncome(BalanceRecordType type, long value)
		{
			for (int p = 0; p < PERIOD_NUM; p++) {
				incomes_[p][(int)type] += value;
			}
		}

		public void AddExpense(BalanceRecordType type, long value)
		{
			for (int p = 0; p < PERIOD_NUM; p++) {
				expenses_[p][(int)type] += value;
			}
		}

		public long GetIncome(BalanceRecordPeriod period, BalanceRecordType type)
		{
			return incomes_[(int)period][(int)type];
		}

		public long GetExpense(BalanceRecordPeriod period, BalanceRecordType type)
		{
			return expenses_[(int)period][(int)type];
		}

		public void ResetIncome(BalanceRecordPeriod period)
		{
			ext.util.Lib.InitArray(incomes_[(int)period], 0L);
		}

		public void ResetExpense(BalanceRecordPeriod period)
		{
			ext.util.Lib.InitArray(expenses_[(int)period], 0L);
		}

		public long ComputeIncomeSubtotal(BalanceRecordPeriod period)
		{
			long sum = 0;
			foreach (long v in incomes_[(int)period]) {
				sum += v;
			}
			return sum;
		}

		public long ComputeExpenseSubtotal(BalanceRecordPeriod period)
		{
			long sum = 0;
			foreach (long v in expenses_[(int)period]) {
				sum += v;
			}
			return sum;
		}

		/// <summary> Income less expense. </summary>
		public long ComputeTotal(BalanceRecordPeriod period)
		{
			return ComputeIncomeSubtotal(period) - ComputeExpenseSubtotal(period);
		}

		/// <summary> Keeps this month's total as the profit of the given month (0 to 11). </summary>
		public void RecordProfit(int month)
		{
			profits_[month] = (int)ComputeTotal(BalanceRecordPeriod.Monthly);
		}

		public int GetProfit(int month)
		{
			return profits_[month];
		}

		public void ResetProfits()
		{
			ext.util.Lib.InitArray(profits_, 0);
		}

		public void Serialize(OutputStream stream)
		{
			for (int p = 0; p < PERIOD_NUM; p++) {
				for (int t = 0; t < TYPE_NUM; t++) {
					StreamUtil.WriteLong(stream, incomes_[p][t]);
					StreamUtil.WriteLong(stream, expenses_[p][t]);
				}
			}
			StreamUtil.WriteArray(stream, profits_, StreamUtil.SIZE_INT);
		}

		public void Deserialize(InputStream stream)
		{
			for (int p = 0; p < PERIOD_NUM; p++) {
				for (int t = 0; t < TYPE_NUM; t++) {
					incomes_[p][t] = StreamUtil.ReadLong(stream);
					expenses_[p][t] = StreamUtil.ReadLong(stream);
				}
			}
			profits_ = StreamUtil.ReadArray<int[]>(stream, StreamUtil.SIZE_INT);
		}
	}
}
