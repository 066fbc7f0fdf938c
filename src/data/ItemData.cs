/*
 * An item row with its found state and stock count. NewGame clears the stock and then adds
 * firstStock_, so an item with starting stock begins as found. AddStock and SubStock both keep the
 * stock at zero or above, and any positive stock marks the item found. The stock and new_ are
 * saved per slot, while the found state is shared across all slots.
 */
using kairo.unity.util;

namespace data {

  /// <summary>
  /// アイテム。category_ 0 はアイテムボックスの品 (type_ 0 装備 1 階の在庫回復 2 全施設の在庫回復 3-5 施設に付ける札
  /// 6 施設LVUP 7 客LVUP 8 車両 9 施設在庫 10 コイン 11 お金 12 研究員の経験 15 ポイント)、1 はコイン、2 はその他の品 (14 レビュー 16 コインパック)。
  /// currency_ 0 ポイント 1 お金 2 課金 3 広告 4 レビュー 5 無料。
  /// </summary>
  public class ItemData : BaseData {

    public const int STATE_UNFOUND = 0;
    public const int STATE_FOUND = 1;

    public string name_;
    public int category_;
    public int type_;
    public int icon_;
    public string explain_;
    public int currency_;
    /// <summary>
    /// Base price; read it through GetPrice, which scales point prices.
    /// </summary>
    int price_;
    public int num_;
    public int value_;
    public int exp_;
    public int attribute_;
    public int shopType_;
    public int dayOfWeek_;
    public int paramQualityRate_;
    public int paramStock_;
    public int paramChargeRate_;
    public int paramRentRate_;
    /// <summary> 施設に付けてから効く時間 (時間) </summary>
    public int time_;
    public int firstStock_;

    public int state_;
    int stock_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      category_ = sa.GetInt();
      type_ = sa.GetInt();
      icon_ = sa.GetInt();
      explain_ = sa.GetString();
      currency_ = sa.GetInt();
      price_ = sa.GetInt();
      num_ = sa.GetInt();
      value_ = sa.GetInt();
      exp_ = sa.GetInt();
      attribute_ = sa.GetInt();
      shopType_ = sa.GetInt();
      dayOfWeek_ = sa.GetInt();
      paramQualityRate_ = sa.GetInt();
      paramStock_ = sa.GetInt();
      paramChargeRate_ = sa.GetInt();
      paramRentRate_ = sa.GetInt();
      time_ = sa.GetInt();
      firstStock_ = sa.GetInt();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
      }

    override public void NewGame() {
      state_ = STATE_UNFOUND;
      stock_ = 0;
      AddStock( firstStock_ );
      }

    public void ChangeState( int state ) {
      if( ( state_ == STATE_UNFOUND ) && ( state == STATE_FOUND ) )
        new_ = true;

      state_ = state;
      }

    /// <summary> ポイントで買う品は道具の費用率 (costRates_[1]、季節1は半額) がかかる </summary>
    public int GetPrice() {
      // Prices in any currency other than points are returned unscaled.
      if( currency_ != 0 )
        return price_;

      int costRate = apdat_.game_.costRates_[main.Game.COST_ITEM];

      // Example: a rate of 80 is halved to 40 in season 1.
      if( apdat_.IsSeason( 1 ) )
        costRate = costRate * 50 / 100;

      // Keeps the rate at 1 percent or more, even when the configured rate is 0 or negative.
      costRate = main.AppData.ClampMin( costRate, 1 );

      // Example: price_ 500 at rate 40 gives 500 * 40 / 100 = 200.
      return price_ * costRate / 100;
      }

    public int GetStock() { return stock_; }

    /// <summary> 手に入れた品は発見済みになる </summary>
    public void AddStock( int num ) {
      // Example: with a stock of 2, AddStock(-5) leaves the stock at 0, not -3.
      stock_ = main.AppData.ClampMin( stock_ + num, 0 );

      // The first time the stock becomes positive, ChangeState also raises new_.
      if( stock_ > 0 )
        ChangeState( STATE_FOUND );
      }

    public void SubStock( int num ) {
      // Removing more than is held floors the stock at 0.
      stock_ = main.AppData.ClampMin( stock_ - num, 0 );
      }

    override public void Serialize( java.io.OutputStream stream ) {
      StreamUtil.WriteInt( stream, stock_ );
      StreamUtil.WriteBoolean( stream, new_ );
      }

    override public void Deserialize( java.io.InputStream stream ) {
      stock_ = StreamUtil.ReadInt( stream );
      new_ = StreamUtil.ReadBoolean( stream );
      }

    /// <summary>
    /// Only the found state is shared, so discovery carries across slots while stock does not.
    /// </summary>
    override public void SerializeShare( java.io.OutputStream stream ) {
      StreamUtil.WriteInt( stream, state_ );
      }

    override public void DeserializeShare( java.io.InputStream stream ) {
      state_ = StreamUtil.ReadInt( stream );
      }
    }

  }
