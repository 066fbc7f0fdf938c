/*
 * Holds one trader entry: name, rank, type, character, a parameter array, the town level and chip
 * quality tied to it, and explain text.
 */
namespace data {

  public class TraderData : BaseData {

    /// <summary>
    /// 42 labels; the same text appears at two indexes, so look labels up by index only.
    /// </summary>
    static public readonly string[] TYPE_NAMES = {
      "商店企业", "饮料生产企业", "特产商店", "蛋糕店", "面包店", "肉店", "蔬菜店", "便当屋", "鱼店", "锁店", "花店",
      "杂货店", "惣菜店", "芥麦店", "咖喱店", "网咖", "拉面店", "寿司店", "服装店", "鞋店", "理发店",
      "游戏制作公司", "连锁便利店", "旅行公司", "彩票店", "珠宝店", "活动公司", "银行", "快餐店ﾞ", "连锁书店",
      "连锁餐厅", "零售店", "学校", "托儿所", "健身企业", "活动公司", "电影发行", "温泉旅馆", "水族馆", "家电量贩店",
      "游乐园企业", "饭店"
      };

    public string name_;
    public int rank_;
    public int type_;
    public int chara_;
    public int[] params_;
    public int townLevel_;
    public int chipQuality_;
    public string explain_;

    /// <summary>
    /// Columns are read in exactly this order, ending with the share flag.
    /// </summary>
    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      rank_ = sa.GetInt();
      type_ = sa.GetInt();
      chara_ = sa.GetInt();
      params_ = sa.GetIntArray();
      townLevel_ = sa.GetInt();
      chipQuality_ = sa.GetInt();
      explain_ = sa.GetString();
      share_ = sa.GetBool();
      }
    }

  }
