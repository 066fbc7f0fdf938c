/*
 * Describes one ranking tier: a name, rank points, prize money, item ids, coins and points.
 */
namespace data {

  public class RankingData : BaseData {

    public const int BONUS_TYPE_MONEY = 0;
    public const int BONUS_TYPE_ITEM = 1;
    public const int BONUS_TYPE_COIN = 2;
    public const int BONUS_TYPE_POINT = 3;

    public string name_;
    int rankPoint_;
    public int prize_;
    public int[] items_;
    public int coin_;
    public int point_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      rankPoint_ = sa.GetInt();
      prize_ = sa.GetInt();
      items_ = sa.GetIntArray();
      coin_ = sa.GetInt();
      point_ = sa.GetInt();
      share_ = sa.GetBool();
      }

    /// <summary>
    /// Scales the base rank point by a percent. For example, 500 at rate 120 gives 600, with
    /// integer division truncating.
    /// </summary>
    public int GetRankPoint( int rate ) { return rankPoint_ * rate / 100; }
    }

  }
