/*
 * Holds one train car model. Load reads its fixed parameters from a string-array stream in a set
 * field order, and NewGame resets the per-play state. The getters turn the current level into
 * speed, capacity and fare points by easing between each min and max. Stock and the new mark are
 * saved per game through Serialize and Deserialize, while found state and level go through the
 * share pair. When ground/underground affinity is not good, speed and capacity are halved and
 * customer affinity drops by one. Share sets the stock of a found model to one.
 */
using System;
using kairo.unity.graph;

namespace data {

  public class CarModel : BaseData {

    public const int TYPE_LOCAL = 0;
    public const int TYPE_REGULAR = 1;
    public const int TYPE_METRO = 2;
    public const int TYPE_SEMI_EXPRESS = 3;
    public const int TYPE_TOURIST = 4;
    public const int TYPE_EXPRESS = 5;
    public const int TYPE_LIMITED_EXPRESS = 6;
    public const int TYPE_SUPER_EXPRESS = 7;
    public const int TYPE_END = 8;

    public const int FLAG_DUMMY = 1;
    public const int FLAG_INIT_FIND = 1 << 1;
    public const int FLAG_PULL = 1 << 2;

    public const int STATE_UNFOUND = 0;
    public const int STATE_FOUND = 1;

    public const int AFFINITY_GOOD = 0;
    public const int AFFINITY_GROUND_BAD = 1;
    public const int AFFINITY_UNDER_BAD = 2;

    /// <summary>
    /// Set by Load to the id of a model carrying FLAG_DUMMY; if several carry it, the last one
    /// loaded wins.
    /// </summary>
    static public int IdDummy;

    /// <summary>
    /// Indexed by the TYPE_ constants 0 to 7; TYPE_END (8) equals its length.
    /// </summary>
    static public readonly string[] TYPE_NAMES = { "慢车", "普通", "地下铁", "准急", "观光", "急行", "特急", "超特急" };

    public string name_;
    public int type_;
    public int seb_;
    public int imgBody_;
    public int imgLight_;
    public int intervalFrame_;
    int speedMin_;
    int speedMax_;
    int capacityMin_;
    int capacityMax_;
    public int levelMin_;
    public int levelMax_;
    int farePointMin_;
    int farePointMax_;
    int[][] customerAffinity_;
    long price_;
    public int firstStock_;
    public int overwriteImg_;
    public int[][][] doorOffsets_;
    public int iconU_;
    public int iconV_;

    int stock_;

    public int state_;
    public int level_;
    public int speedRate_;
    public int capacityRate_;
    public int[][] customerAffinityMinus1_;

    /// <summary>
    /// Reads fields strictly in this order, so the data source's column order must match exactly or
    /// every later field shifts.
    /// </summary>
    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      type_ = sa.GetInt();
      name_ = sa.GetString();
      seb_ = sa.GetInt();
      imgBody_ = sa.GetInt();
      imgLight_ = sa.GetInt();
      intervalFrame_ = sa.GetInt();
      speedMin_ = sa.GetInt();
      speedMax_ = sa.GetInt();
      capacityMin_ = sa.GetInt();
      capacityMax_ = sa.GetInt();
      levelMin_ = sa.GetInt();
      levelMax_ = sa.GetInt();
      farePointMin_ = sa.GetInt();
      farePointMax_ = sa.GetInt();
      customerAffinity_ = sa.GetIntDoubleArray();
      price_ = sa.GetLong();
      firstStock_ = sa.GetInt();
      overwriteImg_ = sa.GetInt();
      doorOffsets_ = sa.GetIntTripleArray();
      iconU_ = sa.GetInt();
      iconV_ = sa.GetInt();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();

      if( Check( FLAG_DUMMY ) )
        IdDummy = id_;
      }

    override public void NewGame() {
      state_ = STATE_UNFOUND;
      // Level starts at the model's own minimum, so the easing getters begin at their min values.
      level_ = levelMin_;
      stock_ = firstStock_;
      speedRate_ = 100;
      capacityRate_ = 100;

      // state_ was just set to unfound, so this call sets new_; the found counter is not raised
      // because FLAG_INIT_FIND is set.
      if( Check( FLAG_INIT_FIND ) )
        ChangeState( STATE_FOUND );

      // Builds a 3x2 copy with each entry one less, so customerAffinity_ needs at least 3 rows of
      // 2. For example, 4 becomes 3 and 0 becomes -1.
      customerAffinityMinus1_ = ext.util.Lib.CreateIntDoubleArray( 3, 2, 0 );
      for( int i = 0; i < 3; i++ ) {
        for( int j = 0; j < 2; j++ )
          customerAffinityMinus1_[i][j] = customerAffinity_[i][j] - 1;
        }
      }

    override public void Share() {
      if( state_ == STATE_FOUND )
        stock_ = 1;
      }

    /// <summary>
    /// Only the unfound-to-found step sets new_ and, for models not found from the start, raises
    /// sysSave_.ints[26]. Any other change just stores the state.
    /// </summary>
    public void ChangeState( int state ) {
      if( ( state_ == STATE_UNFOUND ) && ( state == STATE_FOUND ) ) {
        new_ = true;

        if( !Check( FLAG_INIT_FIND ) )
          apdat_.sysSave_.ints[26]++;
        }

      state_ = state;
      }

    /// <summary>
    /// The cost rate is a percent, halved in season 2 and kept at least 1. For example, price 10000
    /// at rate 120 in season 2 gives 60, so the result is 6000. The product is computed as long and
    /// then cast to int.
    /// </summary>
    public int GetPrice() {
      int costRate = apdat_.game_.costRates_[main.Game.COST_TRAIN];

      if( apdat_.IsSeason( 2 ) )
        costRate = costRate * 50 / 100;

      costRate = Math.Max( costRate, 1 );

      return (int)(price_ * costRate / 100);
      }

    public int GetStock() { return stock_; }

    /// <summary>
    /// AddStock and SubStock both floor the stock at zero, so a negative num or an oversized
    /// subtraction never leaves stock negative.
    /// </summary>
    public void AddStock( int num ) {
      stock_ = Math.Max( stock_ + num, 0 );
      }

    public void SubStock( int num ) {
      stock_ = Math.Max( stock_ - num, 0 );
      }

    /// <summary>
    /// Returns 0 without a door. Otherwise Graph.Easing gets levelMax_-1 as the step count and
    /// level_-1 as the current step. The result is scaled by capacityRate_ percent and halved when
    /// affinity is not good, for example 80 becoming 40. Integer division truncates at each step.
    /// </summary>
    public int GetCapacity( bool hasDoor, int groundUnderAffinity ) {
      if( !hasDoor )
        return 0;

      int capacity = Graph.Easing( capacityMin_, capacityMax_, levelMax_ - 1, level_ - 1 );

      capacity = capacity * capacityRate_ / 100;

      if( groundUnderAffinity == AFFINITY_GOOD )
        return capacity;

      return capacity * 50 / 100;
      }

    /// <summary>
    /// Same easing and scaling as GetCapacity but over the speed range, and with no door check.
    /// </summary>
    public int GetSpeed( int groundUnderAffinity ) {
      int speed = Graph.Easing( speedMin_, speedMax_, levelMax_ - 1, level_ - 1 );

      speed = speed * speedRate_ / 100;

      if( groundUnderAffinity == AFFINITY_GOOD )
        return speed;

      return speed * 50 / 100;
      }

    public int GetFarePoint() {
      return Graph.Easing( farePointMin_, farePointMax_, levelMax_ - 1, level_ - 1 );
      }

    /// <summary>
    /// Returns the stored arrays themselves, not copies, so a caller that writes into them changes
    /// the model.
    /// </summary>
    public int[][] GetCustomerAffinity( int groundUnderAffinity ) {
      if( groundUnderAffinity == AFFINITY_GOOD )
        return customerAffinity_;

      return customerAffinityMinus1_;
      }

    /// <summary>
    /// Writes stock and then the new mark; Deserialize must read them in the same order.
    /// </summary>
    override public void Serialize( java.io.OutputStream stream ) {
      kairo.unity.util.StreamUtil.WriteInt( stream, stock_ );
      kairo.unity.util.StreamUtil.WriteBoolean( stream, new_ );
      }

    override public void Deserialize( java.io.InputStream stream ) {
      stock_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      new_ = kairo.unity.util.StreamUtil.ReadBoolean( stream );
      }

    /// <summary>
    /// Sends state before level; DeserializeShare reads them back in that order.
    /// </summary>
    override public void SerializeShare( java.io.OutputStream stream ) {
      kairo.unity.util.StreamUtil.WriteInt( stream, state_ );
      kairo.unity.util.StreamUtil.WriteInt( stream, level_ );
      }

    override public void DeserializeShare( java.io.InputStream stream ) {
      state_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      level_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      }
    }

  }
