using kairo.unity.util;

namespace data {

  /// <summary>
  /// マップ (街と駅) の定義。game.Map はこの行から作られる。
  /// 階は下から 0, 1, … と数え、地上階の番号は -bottomFloor_、階の数は topFloor_ - bottomFloor_ + 1。
  /// </summary>
  public class MapData : BaseData {

    public const int FLAG_INIT_OPEN = 1;

    public string name_;
    public string stationName_;
    public int imgId_;
    public int population_;
    public int bottomFloor_;
    public int topFloor_;
    public int width_;
    public int height_;
    /// <summary> 階ごと: 0 閉じている 1 追加できる 2 初めから開いている </summary>
    public int[] floorStates_;
    /// <summary> 階ごとの床チップのフレーム </summary>
    public int[] floorFrames_;
    /// <summary> 初めのチップ [階][yi][xi] = ChipModel の id + 1000 * フレーム </summary>
    public int[][][] chips_;
    /// <summary> 区画 {種類 (0 ホーム 1 床 2 拡張できる), 階, id, xi, yi, 幅, 高さ, 向き} </summary>
    public int[][] areas_;
    /// <summary> 初めからある施設 {ChipModel の id, 階, xi, yi, 向き} </summary>
    public int[][] buildings_;
    /// <summary> 費用 {基本, 1回ごとの増分} (万): 拡張・区画追加・階追加 </summary>
    public int[] expandCost_;
    public int[] addAreaCost_;
    public int[] addFloorCost_;
    public int pinchScaleMin_;
    public int carNumMax_;
    public int rankingBonusCar_;
    public int restartCostBilling_;
    public int[] mapTexts_;
    /// <summary> {マップ id, 人口}: そのマップの人口がこれに届くと開く </summary>
    public int[] openTerm_;

    public bool rankingBonusGotten_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      name_ = sa.GetString();
      stationName_ = sa.GetString();
      imgId_ = sa.GetInt();
      population_ = sa.GetInt();
      bottomFloor_ = sa.GetInt();
      topFloor_ = sa.GetInt();
      width_ = sa.GetInt();
      height_ = sa.GetInt();
      floorStates_ = sa.GetIntArray();
      floorFrames_ = sa.GetIntArray();
      chips_ = sa.GetIntTripleArray();
      areas_ = sa.GetIntDoubleArray();
      buildings_ = sa.GetIntDoubleArray();
      expandCost_ = sa.GetIntArray();
      addAreaCost_ = sa.GetIntArray();
      addFloorCost_ = sa.GetIntArray();
      pinchScaleMin_ = sa.GetInt();
      carNumMax_ = sa.GetInt();
      rankingBonusCar_ = sa.GetInt();
      restartCostBilling_ = sa.GetInt();
      mapTexts_ = sa.GetIntArray();
      openTerm_ = sa.GetIntArray();
      flag_ = sa.GetInt();
      share_ = sa.GetBool();
      }

    override public void NewGame() {
      rankingBonusGotten_ = false;
      }

    /// <summary> 選べるマップか </summary>
    public bool IsOpen() {
      if( Check( FLAG_INIT_OPEN ) )
        return true;

      return apdat_.GetSysGame( openTerm_[0] ).ints[11] >= openTerm_[1];
      }

    override public void Serialize( java.io.OutputStream stream ) {
      StreamUtil.WriteBoolean( stream, rankingBonusGotten_ );
      }

    override public void Deserialize( java.io.InputStream stream ) {
      rankingBonusGotten_ = StreamUtil.ReadBoolean( stream );
      }
    }

  }
