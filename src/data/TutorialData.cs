namespace data {

  /// <summary>
  /// チュートリアルの1手順 (TutorialManager が id 順に進める)。
  /// targetType_ は指を出す場所 (TutorialManager.GetTargetType)、targetMenu_ は指を出すメニュー番号 (GetTargetMenu、-1 なし)。
  /// termType_/termValue_ はこの手順を終える条件。
  /// </summary>
  public class TutorialData : BaseData {

    public string text_;
    public int targetType_;
    public int targetMenu_;
    public int termType_;
    public int termValue_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      text_ = sa.GetString();
      targetType_ = sa.GetInt();
      targetMenu_ = sa.GetInt();
      termType_ = sa.GetInt();
      termValue_ = sa.GetInt();
      }
    }

  }
