/*
 * Reads one tab-split line of a data table column by column: the constructor splits it once, and
 * each getter takes the next column through Next, so callers must read in the table's column
 * order. Integer fields go through ParseInt, where a blank or whitespace-only field gives 0.
 * Arrays nest by splitting on ',' then '/' then '|'. Only strings and string-array items are
 * unescaped.
 */
namespace ext.util {

  /// <summary>
  /// データ表の1行を列ごとに順に読む。
  /// 列はタブ区切り。配列の要素は ','、二次元配列の行は '/'、三次元配列の塊は '|' で区切る。
  /// 文字列中の \n \t \\ は改行・タブ・\ に戻す。
  /// </summary>
  public class StringArrayStream {

    public const char SEP_COLUMN = '\t';
    public const char SEP_ARRAY = ',';
    public const char SEP_ARRAY2 = '/';
    public const char SEP_ARRAY3 = '|';

    string[] columns_;
    int index_;

    public StringArrayStream( string line ) {
      columns_ = line.Split( SEP_COLUMN );
      index_ = 0;
      }

    /// <summary>
    /// index_ moves on by one per call, so reading past the last column throws
    /// IndexOutOfRangeException.
    /// </summary>
    string Next() {
      return columns_[index_++];
      }

    public void Skip() {
      Next();
      }

    /// <summary>
    /// Trimming first lets " 12 " read as 12; other text that is not a number makes int.Parse throw
    /// FormatException.
    /// </summary>
    static int ParseInt( string s ) {
      s = s.Trim();
      return ( s.Length == 0 ) ? 0 : int.Parse( s );
      }

    public int GetInt() { return ParseInt( Next() ); }

    public long GetLong() {
      string s = Next().Trim();
      return ( s.Length == 0 ) ? 0 : long.Parse( s );
      }

    /// <summary>
    /// Only "1" or "true" in any case gives true; a blank field, "0" or any other text gives false.
    /// </summary>
    public bool GetBool() {
      string s = Next().Trim();
      return s == "1" || s.Equals( "true", System.StringComparison.OrdinalIgnoreCase );
      }

    public byte GetByte() { return (byte)ParseInt( Next() ); }

    public string GetString() { return Unescape( Next() ); }

    /// <summary>
    /// A blank field gives an empty array, but an empty item between commas gives 0: "1,,3" reads
    /// as {1, 0, 3}.
    /// </summary>
    static int[] ParseIntArray( string s ) {
      if( s.Trim().Length == 0 )
        return new int[0];

      string[] items = s.Split( SEP_ARRAY );
      int[] result = new int[items.Length];
      for( int i = 0; i < items.Length; i++ )
        result[i] = ParseInt( items[i] );

      return result;
      }

    /// <summary>
    /// Each '/' row is parsed as an int array: "1,2/3" gives {{1, 2}, {3}}.
    /// </summary>
    static int[][] ParseIntDoubleArray( string s ) {
      if( s.Trim().Length == 0 )
        return new int[0][];

      string[] rows = s.Split( SEP_ARRAY2 );
      int[][] result = new int[rows.Length][];
      for( int i = 0; i < rows.Length; i++ )
        result[i] = ParseIntArray( rows[i] );

      return result;
      }

    public int[] GetIntArray() { return ParseIntArray( Next() ); }

    public int[][] GetIntDoubleArray() { return ParseIntDoubleArray( Next() ); }

    /// <summary>
    /// Each '|' block is parsed as a two-dimensional array: "1/2|3" gives {{{1}, {2}}, {{3}}}.
    /// </summary>
    public int[][][] GetIntTripleArray() {
      string s = Next();
      if( s.Trim().Length == 0 )
        return new int[0][][];

      string[] blocks = s.Split( SEP_ARRAY3 );
      int[][][] result = new int[blocks.Length][][];
      for( int i = 0; i < blocks.Length; i++ )
        result[i] = ParseIntDoubleArray( blocks[i] );

      return result;
      }

    public string[] GetStringArray() {
      string s = Next();
      // The field is not trimmed here, so a field of only spaces gives one item rather than an
      // empty array. Splitting comes before unescaping, so a comma inside an item cannot be
      // escaped.
      if( s.Length == 0 )
        return new string[0];

      string[] items = s.Split( SEP_ARRAY );
      for( int i = 0; i < items.Length; i++ )
        items[i] = Unescape( items[i] );

      return items;
      }

    /// <summary>
    /// Returns the input itself when it holds no backslash. A backslash keeps only the character
    /// after it, so a doubled backslash becomes one, and a backslash at the very end is kept as is.
    /// </summary>
    static string Unescape( string s ) {
      if( s.IndexOf( '\\' ) < 0 )
        return s;

      System.Text.StringBuilder sb = new System.Text.StringBuilder( s.Length );
      for( int i = 0; i < s.Length; i++ ) {
        char c = s[i];
        if( ( c == '\\' ) && ( i + 1 < s.Length ) ) {
          char n = s[++i];
          if( n == 'n' )
            sb.Append( '\n' );
          else if( n == 't' )
            sb.Append( '\t' );
          else
            sb.Append( n );
          }
        else {
          sb.Append( c );
          }
        }

      return sb.ToString();
      }
    }

  }
