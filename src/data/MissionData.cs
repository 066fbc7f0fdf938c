/*
 * Defines one mission: its day, type and target, plus min/max ranges for the goal value and the
 * reward. GetValue and GetReward ease each range by the town level stored in save_.ints[22], so
 * the town level picks the point within the range. Only the challenge state is exchanged through
 * the share serialization pair, and NewGame resets it to unchallenged.
 */
using kairo.unity.graph;
using main;

namespace data {
  public class MissionData : BaseData {

    public const int TYPE_CUSTOMER_VISIT = 0;
    public const int TYPE_FACILITY_VISIT = 1;
    public const int TYPE_PROFITS = 2;
    public const int TYPE_POINT = 3;

    /// <summary>
    /// The six CUSTOMER_ values line up, in order, with the six names in TARGET_CUSTOMER_NAMES.
    /// </summary>
    public const int CUSTOMER_STUDENT_MALE = 0;
    public const int CUSTOMER_STUDENT_FEMALE = 1;
    public const int CUSTOMER_ADULT_MALE = 2;
    public const int CUSTOMER_ADULT_FEMALE = 3;
    public const int CUSTOMER_ELDERLY_MALE = 4;
    public const int CUSTOMER_ELDERLY_FEMALE = 5;

    public const int STATE_UNCHALLENGED = 0;
    public const int STATE_CHALLENGING = 1;
    public const int STATE_COMPLETED = 2;

    static public readonly string[] REWARD_TEXTS = { "<pic=lamp><0>ﾌﾟﾚｾﾞﾝﾄ", "<pic=money><0><pic=man>礼物", "<pic=coin><0>枚礼物" };

    /// <summary>
    /// Four entries, as many as the TYPE_ constants above.
    /// </summary>
    static public readonly string[] TERM_TEXTS = {
      "<0>  有  <1>人使用站点",
      "<0>  有  <1>人使用过",
      "<0><pic=man>  卖出",
      "<pic=lamp><0>  回收"
      };

    static public readonly string[] TARGET_CUSTOMER_NAMES = {
      "男学生", "女学生", "成年男性", "成年女性", "老年男性", "老年女性"
      };

    public int day_;
    public int type_;
    public int target_;
    int valueMin_;
    int valueMax_;
    public int rewardType_;
    int rewardMin_;
    int rewardMax_;

    public int state_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      day_ = sa.GetInt();
      type_ = sa.GetInt();
      target_ = sa.GetInt();
      valueMin_ = sa.GetInt();
      valueMax_ = sa.GetInt();
      rewardType_ = sa.GetInt();
      rewardMin_ = sa.GetInt();
      rewardMax_ = sa.GetInt();
      }

    override public void NewGame() {
      state_ = STATE_UNCHALLENGED;
      }

    public int GetValue() {
      return TownLevelEasing( valueMin_, valueMax_ );
      }

    public int GetReward() {
      return TownLevelEasing( rewardMin_, rewardMax_ );
      }

    /// <summary>
    /// Graph.Easing gets 49 as the step count and town level minus one as the current step, so town
    /// level 1 is step 0.
    /// </summary>
    int TownLevelEasing( int min, int max ) {
      return Graph.Easing( min, max, 49, apdat_.save_.ints[22] - 1 );
      }

    /// <summary>
    /// Only state_ is shared; day, type and ranges come from master data on load.
    /// </summary>
    override public void SerializeShare( java.io.OutputStream stream ) {
      kairo.unity.util.StreamUtil.WriteInt( stream, state_ );
      }

    override public void DeserializeShare( java.io.InputStream stream ) {
      state_ = kairo.unity.util.StreamUtil.ReadInt( stream );
      }
    }

  }
