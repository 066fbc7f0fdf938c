namespace data {

  /// <summary>
  /// 施設どうしの相性: chipModel1_ の施設が近くの chipModel2_ の施設の effectType_ (ChipModel.PARAM_*) を values_ % 変える。
  /// values_ は2つの施設の距離 (チップ数、0 が隣接) ごとの値で、最後の値がそれより遠い距離にも当たる。
  /// </summary>
  public class AffinityData : BaseData {

    public int chipModel1_;
    public int chipModel2_;
    public int effectType_;
    public int[] values_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      chipModel1_ = sa.GetInt();
      chipModel2_ = sa.GetInt();
      effectType_ = sa.GetInt();
      values_ = sa.GetIntArray();
      }

    static public int GetValue( AffinityData data, int distance ) {
      return data.values_[main.AppData.Clamp( distance, 0, data.values_.Length - 1 )];
      }

    /// <summary> 良い相性は ○、悪い相性は × </summary>
    static public string GetMark( AffinityData data ) {
      return ( GetValue( data, 0 ) >= 0 ) ? "○" : "×";
      }

    /// <summary> 相性を与える施設の名前 </summary>
    static public string GetModelName( AffinityData data ) {
      return apdat_.chipModels_[data.chipModel1_].name_;
      }

    /// <summary> 変わるパラメータの名前 </summary>
    static public string GetEffect( AffinityData data ) {
      return ChipModel.PARAM_NAMES[data.effectType_];
      }

    /// <summary> 補正値の表記 ("+10%"、"-1个" など) </summary>
    static public string GetValueStr( AffinityData data, int value ) {
      string sign = ( value >= 0 ) ? "+" : "-";
      return sign + main.AppData.LT( ChipModel.PARAM_RATE_FORMATS[data.effectType_], System.Math.Abs( value ) );
      }
    }

  }
