namespace data {

  /// <summary> イベント画面の文面 (SubForm.MakeEvent(int id…) が読む) </summary>
  public class EventMessage : BaseData {

    public int type_;
    public string title_;
    public string text_;
    /// <summary> 0 で全画面 (MakeEvent が "&" 区切りで渡し、0 を全画面と読む) </summary>
    public int isFullScreen_;

    override public void Load( ext.util.StringArrayStream sa ) {
      id_ = sa.GetInt();
      type_ = sa.GetInt();
      title_ = sa.GetString();
      text_ = sa.GetString();
      isFullScreen_ = sa.GetInt();
      }
    }

  }
