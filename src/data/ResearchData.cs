/*
 * Describes one research project read from master data. This covers its target (type_ with dataId_
 * and num_), currency, cost, duration in hours, term script and unlock data. It also holds the
 * mail ids and ratios for delay and big success, bonus values and result texts. NewGame resets it
 * to unfound, and ChangeState moves it among unfound, found, running and done, setting the new
 * mark on discovery. Only state and the new mark are saved per game.
 */
using kairo.unity.graph;

namespace data {

  public class ResearchData : BaseData {

    public const int TYPE_CAR = 0;
    public const int TYPE_BUILDING = 1;
    public const int TYPE_TOWN = 2;
    public const int TYPE_END = 3;

    /// <summary> 性能 </summary>
    public const int BONUS_VALUE_PROPERTY = 0;

    /// <summary> 町評価 </summary>
    public const int BONUS_VALUE_POPULAR = 1;

    /// <summary> 人数 </summary>
    public const int BONUS_VALUE_CHARA = 2;

    /// <summary> 指数 </summary>
    public const int BONUS_VALUE_ROUTE_POINT = 3;

    /// <summary> 専門性 </summary>
    public const int BONUS_VALUE_SPECIALITY = 4;

    /// <summary> 発展度 </summary>
    public const int BONUS_VALUE_TOWN_EXP = 5;

    /// <summary> 後続研究による人口増減 </summary>
    public const int BONUS_VALUE_POPULATION = 6;

    /// <summary> 予約 </summary>
    public const int BONUS_VALUE_RESERVED = 7;

    public const int FLAG_NO_ENTRY = 1;

    public const int STATE_UNFOUND = 0;
    public const int STATE_FOUND = 1;
    public const int STATE_RUNNING = 2;
    public const int STATE_DONE = 3;

    /// <summary>
    /// Three labels for TYPE_CAR, TYPE_BUILDING and TYPE_TOWN; TYPE_END (3) equals the length.
    /// </summary>
    static public readonly string[] TYPE_NAMES = { "车辆", "设施", "周边" };

    public string name_;
    public int type_;
    public int dataId_;
    public int num_;
    public string text_;
    public int charaImg_;
    public int chara_;
    public int currency_;
    public int cost_;
    public int periodHour_;
    public int[][] termScript_;
    public string unlockId_;
    public int unlockCost_;
    public int delayedMail_;
    public int bigSuccessMail_;
    public int successMail_;
    public int bigSuccessRatio_;
    public int delayRatio_;
    public int delayPeriodHour_;
    public int[] bonusValues_;
    public byte reinforcesEntrance_;
    public string[] results_;

    public int state_;
    public int number_;

    /// <summary>
    /// Columns are read in exactly this order, including a single byte for reinforcesEntrance_ and
    /// a string array for results.
    /// </summary>
    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      type_ = sa.GetInt();
      dataId_ = sa.GetInt();
      num_ = sa.GetInt();
      text_ = sa.GetString();
      charaImg_ = sa.GetInt();
      chara_ = sa.GetInt();
      currency_ = sa.GetInt();
      cost_ = sa.GetInt();
      periodHour_ = sa.GetInt();
      termScript_ = sa.GetIntDoubleArray();
      unlockId_ = sa.GetString();
      unlockCost_ = sa.GetInt();
      delayedMail_ = sa.GetInt();
      bigSuccessMail_ = sa.GetInt();
      successMail_ = sa.GetInt();
      bigSuccessRatio_ = sa.GetInt();
      delayRatio_ = sa.GetInt();
      delayPeriodHour_ = sa.GetInt();
      bonusValues_ = sa.GetIntArray();
      reinforcesEntrance_ = sa.GetByte();
      results_ = sa.GetStringArray();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
      }

    override public void NewGame() {
      state_ = STATE_UNFOUND;
      }

    /// <summary>
    /// Only the unfound-to-found step sets new_. Any other transition, including a jump straight to
    /// running, just stores the state.
    /// </summary>
    public void ChangeState( int state ) {
      if( ( state_ == STATE_UNFOUND ) && ( state == STATE_FOUND ) )
        new_ = true;

      state_ = state;
      }

    /// <summary>
    /// Divides the delay hours by four, truncating, and passes the result to AppData.ClampMin with
    /// 1. For example, 10 hours gives 2.
    /// </summary>
    public int GetNumAdditionalCoin() {
      return main.AppData.ClampMin( delayPeriodHour_ / 4, 1 );
      }

    /// <summary>
    /// Writes state and then the new mark; Deserialize reads them back in the same order.
    /// </summary>
    override public void Serialize( java.io.OutputStream stream ) {
      kairo.unity.util.StreamUtil.WriteInt( stream, state_ );
      kairo.unity.util.StreamUtil.WriteBoolean( stream, new_ );
      }

    override public void Deserialize( java.io.InputStream stream ) {
      state_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      new_ = kairo.unity.util.StreamUtil.ReadBoolean( stream );
      }
    }

  }
