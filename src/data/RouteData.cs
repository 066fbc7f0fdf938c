/*
 * Holds one route: master parameters from the stream, plus per-game discovery, train-set count and
 * two month counters. UpdateFareRange recomputes the fare band from the route's platform,
 * fare-raising facilities and the platform's train set, and reports a rise in the maximum.
 * GetAttributeValue grows an attribute toward its target as total months pass. When
 * ground/underground affinity is not good, customer rates come from a halved copy built in
 * NewGame.
 */
namespace data {

  public class RouteData : BaseData {

    public const int FLAG_INIT_FIND = 1;
    public const int FLAG_METRO = 1 << 1;

    public const int STATE_UNFOUND = 0;
    public const int STATE_FOUND = 1;

    public const int ADD_ATTRIBUTE_YEARS = 5;
    /// <summary>
    /// 60 months, the span over which GetAttributeValue eases an attribute to its full value.
    /// </summary>
    public const int ADD_ATTRIBUTE_MONTH = 12 * ADD_ATTRIBUTE_YEARS;

    public string name_;
    /// <summary>
    /// Obsolete with error set, so any reference is a compile error; Load still consumes its column
    /// to keep later fields aligned.
    /// </summary>
    [System.Obsolete( "未使用", true )]
    public int appearanceOrder_;
    public long cost_;
    public int population_;
    public int perfectBuildNum_;
    public int perfectQualityAve_;
    public int rank_;
    public int intervalFrame_;
    public int initialFare_;
    public int fareMax_;
    public int firstTrainHour_;
    public int lastTrainHour_;
    int[][] customerRates_;
    public int[] attributes_;
    public int[] foundRoutePoints_;

    public int state_;
    public int trainSetCount_; // 序数用
    /// <summary>
    /// ResetPeriodMonth clears only periodMonth_; totalPeriodMonth_ is set only by NewGame,
    /// Deserialize and AddPeriodMonth.
    /// </summary>
    int periodMonth_;
    int totalPeriodMonth_;

    int[][] customerRatesHalf_;
    /// <summary>
    /// Holds [min, max]. It is allocated in the constructor so the fare getters return 0 instead of
    /// failing before the first UpdateFareRange.
    /// </summary>
    int[] fareRange_;

    public RouteData() {
      fareRange_ = new int[2];
    }

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      sa.Skip(); // appearanceOrder_
      cost_ = sa.GetLong();
      population_ = sa.GetInt();
      perfectBuildNum_ = sa.GetInt();
      perfectQualityAve_ = sa.GetInt();
      rank_ = sa.GetInt();
      intervalFrame_ = sa.GetInt();
      initialFare_ = sa.GetInt();
      fareMax_ = sa.GetInt();
      firstTrainHour_ = sa.GetInt();
      lastTrainHour_ = sa.GetInt();
      customerRates_ = sa.GetIntDoubleArray();
      attributes_ = sa.GetIntArray();
      foundRoutePoints_ = sa.GetIntArray();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
    }

    override public void NewGame() {
      state_ = STATE_UNFOUND;
      // new_ is cleared before ChangeState, so a route found from the start is still marked new.
      new_ = false;
      trainSetCount_ = 0;
      periodMonth_ = 0;
      totalPeriodMonth_ = 0;

      if( Check( FLAG_INIT_FIND ) )
        ChangeState( STATE_FOUND );

      // A 3x2 copy with integer halving, so 5 becomes 2; customerRates_ needs at least 3 rows of
      // 2.
      customerRatesHalf_ = ext.util.Lib.CreateIntDoubleArray( 3, 2, 0 );
      for( int i = 0; i < 3; i++ ) {
        for( int j = 0; j < 2; j++ )
          customerRatesHalf_[i][j] = customerRates_[i][j] / 2;
        }
    }

    /// <summary>
    /// Only the unfound-to-found step sets new_ and, for routes not found from the start, raises
    /// save_.ints[38].
    /// </summary>
    public void ChangeState( int state ) {
      if( ( state_ == STATE_UNFOUND ) && ( state == STATE_FOUND ) ) {
        new_ = true;

        if( !Check( FLAG_INIT_FIND ) )
          apdat_.save_.ints[38]++;
        }

      state_ = state;
      }

    public int GetFareMin() {
      return fareRange_[0];
      }

    public int GetFareMax() {
      return fareRange_[1];
      }

    /// <summary>
    /// Without a platform for this route, the max becomes initialFare_+100 and null is returned
    /// with no rise reported. Otherwise the max sums min, 100, the platform's total fare, fares of
    /// facilities flagged FLAG_FARE_ALL_UP, and 100 per train fare point. For example,
    /// 150+100+230+40+200 gives 720 before bounding.
    /// </summary>
    public int[] UpdateFareRange( game.Map map ) {
      int oldFareMax = fareRange_[1];

      fareRange_[0] = initialFare_;

      game.Platform platform = map.GetPlatformByRoute( id_ );

      if( platform == null ) {
        fareRange_[1] = initialFare_ + 100;

        return null;
        }

      int totalFare = platform.TotalFare();
      int totalFacilityFare = 0;

      // 票价提高施設
      foreach( game.Building facility in map.facilities_ ) {
        if( facility.model_.Check( ChipModel.FLAG_FARE_ALL_UP ) )
          totalFacilityFare += facility.GetFare();
        }

      int trainFarePoint = 0;
      game.TrainSet trainSet = game.TrainManager.GetInstance().SearchTrainSet( platform.platformNo_ );

      if( trainSet != null )
        trainFarePoint = trainSet.TotalFarePoint();

      fareRange_[1] = fareRange_[0] + 100 + totalFare + totalFacilityFare + GetFare( trainFarePoint );
      // Rounds down to tens, so 727 becomes 720, then passes the result to AppData.Clamp with
      // min+100 and fareMax_ as bounds.
      fareRange_[1] = main.AppData.Clamp( fareRange_[1] / 10 * 10, fareRange_[0] + 100, fareMax_ );

      // Compared with the max held before this call; on a fresh object that is 0, so any positive
      // max counts as a rise.
      int diff = fareRange_[1] - oldFareMax;

      if( diff > 0 )
        return new int[] { platform.platformNo_, diff };

      return null;
      }

    /// <summary>
    /// One fare point equals 100 in fare.
    /// </summary>
    static public int GetFare( int farePoint ) {
      return farePoint * 100;
      }

    public void AddPeriodMonth( int month ) {
      periodMonth_ += month;
      totalPeriodMonth_ += month;
      }

    public void ResetPeriodMonth() {
      periodMonth_ = 0;
      }

    public int GetPeriodMonth() { return periodMonth_; }

    public int GetTotalPeriodMonth() { return totalPeriodMonth_; }

    /// <summary>
    /// attribute is 1-based, so 1 reads attributes_[0], and 0 or below gives 0. Graph.Easing gets 0
    /// and the target as its range, 60 as the step count, and total months as the current step.
    /// </summary>
    public int GetAttributeValue( int attribute ) {
      if( attribute <= 0 )
        return 0;

      return kairo.unity.graph.Graph.Easing( 0, attributes_[attribute - 1], ADD_ATTRIBUTE_MONTH, totalPeriodMonth_ );
      }

    public int[][] GetCustomerRates( int groundUnderAffinity ) {
      if( groundUnderAffinity == CarModel.AFFINITY_GOOD )
        return customerRates_;

      return customerRatesHalf_;
      }

    /// <summary>
    /// Five values in this order; Deserialize must read them back the same way.
    /// </summary>
    override public void Serialize( java.io.OutputStream stream ) {
      kairo.unity.util.StreamUtil.WriteInt( stream, state_ );
      kairo.unity.util.StreamUtil.WriteBoolean( stream, new_ );
      kairo.unity.util.StreamUtil.WriteInt( stream, trainSetCount_ );
      kairo.unity.util.StreamUtil.WriteInt( stream, periodMonth_ );
      kairo.unity.util.StreamUtil.WriteInt( stream, totalPeriodMonth_ );
      }

    override public void Deserialize( java.io.InputStream stream ) {
      state_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      new_ = kairo.unity.util.StreamUtil.ReadBoolean( stream );
      trainSetCount_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      periodMonth_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      totalPeriodMonth_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      }
    }

  }
