/*
 * Turns a smart playlist's rule set into filter and sort expression strings, and converts its
 * settings to and from XML. The public GenFilterString(prop) walks the enabled rules and hands
 * each one to the per-rule overload. That overload normalises the value for its target column
 * (padding years, scaling sizes and bit rates, turning day, week or month counts into a date) and
 * then calls the private overload to attach the comparison operator. Per-rule results are
 * parenthesised, joined with and or or, and combined with the song filter. The analyzed-result
 * helpers map the selectable value names to bit flags and back, and compute the complement of a
 * name list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalnodor.Music.Database;
using Zalnodor.Utility;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace Zalnodor.Music.Database {
  public static class SmartPlaylistFunction {
    /// <summary>
    /// Captured once, in UTC, when the class is first used, so every date rule built later in the
    /// process measures from this same base date.
    /// </summary>
    static DateTime _Today = DateTime.Today.ToUniversalTime();
    static DateTime Today { get { return SmartPlaylistFunction._Today; } }

    /// <summary>
    /// ルールから条件文字列を生成します
    /// </summary>
    /// <param name="rec">ルールレコード</param>
    /// <returns></returns>
    public static string GenFilterString( SmartPlaylistRuleRecord rec ) {
      string sColumn = rec.Target.ToString();
      string value = rec.Value;
      SmartPlaylistOperatorType op = rec.Operator;
      string condStr = "";
      DateTime dt = new DateTime();
      int days = 0;
      double sMB = 0.0;
      switch( rec.Target ) {
      case SmartPlaylistTarget.ALBUM_NAME:
      case SmartPlaylistTarget.ARTIST_NAME:
      case SmartPlaylistTarget.GENRE_NAME:
      case SmartPlaylistTarget.PUBLISHER:
      case SmartPlaylistTarget.DESCRIPTION:
      case SmartPlaylistTarget.WRITER_NAME:
      case SmartPlaylistTarget.COMPOSER_NAME:
        break;
      case SmartPlaylistTarget.ENC_TYPE:
        // Quotes the value with %...% wildcards for the two containment operators and plain quotes
        // otherwise; dbEsc gets true only when building a like pattern.
        Func<string, string> predicate = val => {
          if( op == SmartPlaylistOperatorType.Included || op == SmartPlaylistOperatorType.NotIncluded ) {
            val = string.Format( "'%{0}%'", TableUtilitiy.dbEsc( val, true ) );
          } else {
            val = string.Format( "'{0}'", TableUtilitiy.dbEsc( val, false ) );
          }
          return GenFilterString( sColumn, op, val );
        };
        // A rule value of AAC, in any letter case, is matched as M4A.
        if( value.ToUpper() == "AAC" ) {
          value = "M4A";
        }
        condStr = predicate( value );
        return condStr;
      case SmartPlaylistTarget.YEAR:
        // Left-pads the stored year with zeros to four characters so short year strings compare
        // like full ones; e.g. a stored 98 is compared as 0098.
        sColumn = @"(IIF( LEN(YEAR)<4, SUBSTRING('0000', 1, 4-LEN(YEAR)) + YEAR, YEAR))";
        string valueString = value;
        if( ! string.IsNullOrEmpty( value ) && 4 > value.Length ) {
          int iLen = 4 - value.Length;
          // Builds a format such as {0:D2} from the missing length, so formatting 0 yields the
          // padding zeros; e.g. value 98 gives iLen 2, padding 00 and valueString 0098. Values of
          // four or more characters are used unchanged.
          string formatAro = @"{" + string.Format( @"{0}", string.Format( "0:D{0}", iLen ) ) + @"}";
          valueString = string.Format( formatAro, 0 ) + value;
        }
        if( op == SmartPlaylistOperatorType.Included || op == SmartPlaylistOperatorType.NotIncluded ) {
          value = string.Format( "'%{0}%'", TableUtilitiy.dbEsc( valueString, true ) );
        } else {
          value = string.Format( "'{0}'", TableUtilitiy.dbEsc( valueString, false ) );
        }
        condStr = GenFilterString( sColumn, op, value );
        return condStr;
      case SmartPlaylistTarget.ALBUM_TRACK:
      case SmartPlaylistTarget.DURATION:
      case SmartPlaylistTarget.SAMPLE_RATE:
      case SmartPlaylistTarget.USER_RATING:
        // The parse only checks that the value is an integer, since the text itself is inserted
        // unquoted; a non-integer throws, which drops the rule at the property level.
        days = int.Parse( value );
        condStr = GenFilterString( sColumn, op, value );
        return condStr;
      case SmartPlaylistTarget.FILE_SIZE:
        // The rule value is in megabytes and the column compares bytes: 1.5 becomes 1572864, and
        // the cast truncates any fraction of a byte.
        sMB = double.Parse( value );
        long sSize = (long)( sMB * 1024 * 1024 );
        value = sSize.ToString();
        condStr = GenFilterString( sColumn, op, value );
        return condStr;
      case SmartPlaylistTarget.BIT_RATE:
        // The rule value is taken as kilobits per second and scaled by 1000, so each value covers
        // a block of 1000. For example, 128 matches 128000 to 128999 for Equal, Bigger means above
        // 128999, and Smaller means below 128000.
        days = int.Parse( value );
        days *= 1000;
        value = days.ToString();
        // Only these four operators produce a condition; any other leaves an empty string.
        switch( op ) {
        case SmartPlaylistOperatorType.Equal:   // 指定値に等しい
          condStr = string.Format( "({0} >= {1} and {2} <= {3})", sColumn, days, sColumn, days + 999 );
          break;
        case SmartPlaylistOperatorType.NotEqual:// 指定値以外
          condStr = string.Format( "({0} < {1} or {2} > {3})", sColumn, days, sColumn, days + 999 );
          break;
        case SmartPlaylistOperatorType.Bigger:  // より大きい
          condStr = string.Format( "({0} > {1})", sColumn, ( days + 999 ) );
          break;
        case SmartPlaylistOperatorType.Smaller: // より小さい
          condStr = string.Format( "({0} < {1})", sColumn, days );
          break;
        }
        return condStr;
      case SmartPlaylistTarget.CREATED:
      case SmartPlaylistTarget.FILE_CREATE_DATE:
        switch( op ) {
        case SmartPlaylistOperatorType.Equal:       // 指定値に等しい
        case SmartPlaylistOperatorType.NotEqual:    // 指定値以外
          // Equal matches the whole day, from dt inclusive to one day later exclusive; NotEqual
          // wraps that same range in not().
          dt = StringFunctions.ParseDynamicPlaylistConditionDate( value );
          condStr = string.Format( "'{1}'<={0} and {0}<'{2}'",
                                   sColumn,
                                   TableUtilitiy.DateTimeStr( dt ),
                                   TableUtilitiy.DateTimeStr( dt.Add( new TimeSpan( 1, 0, 0, 0 ) ).ToUniversalTime() ) ); // 1日後の始めの時間まで検索
          if( op == SmartPlaylistOperatorType.NotEqual ) {
            // 調査して、指定値日付 と その翌日の始めの1秒後 未満 (!=を実現する)
            condStr = string.Format( "not({0})", condStr );
          }
          return condStr;
        case SmartPlaylistOperatorType.Within:      // 指定値以内
        case SmartPlaylistOperatorType.NotWithin:   // 指定値以外
          // Within and NotWithin turn a count into the start date of the window; day and week
          // counts are capped at 99999 and months at 9999 before conversion, and weeks are then
          // multiplied by 7.
          switch( rec.DateUnit ) {
          case SmartPlaylistDateUnit.Day:
            days = int.Parse( value );
            // 日数をチェック
            if( days > SmartPlaylistDefines.MaxDaysCount ) {
              days = SmartPlaylistDefines.MaxDaysCount;
            }
            break;
          case SmartPlaylistDateUnit.Week:
            days = int.Parse( value );
            // 日数をチェック
            if( days > SmartPlaylistDefines.MaxWeeksCount ) {
              days = SmartPlaylistDefines.MaxWeeksCount;
            }
            days *= 7;
            break;
          case SmartPlaylistDateUnit.Month:
            int months;
            DateTime today;
            DateTime targetDt;
            TimeSpan targetDiff;
            months = int.Parse( value );
            // 月数をチェック
            if( months > SmartPlaylistDefines.MaxMonthsCount ) {
              months = SmartPlaylistDefines.MaxMonthsCount;
            }
            today = Today;
            // Months become the exact number of days back to the same calendar date, so the window
            // length follows month lengths; AddMonths clamps to the month's last day, e.g. one
            // month back from 31 March lands on the last day of February.
            targetDt = today.AddMonths( -months );
            targetDiff = Today - targetDt;
            days = targetDiff.Days;
            break;
          // An unknown unit gives 0 days, which the decrement below turns into -1 and so into an
          // empty condition.
          default:
            days = 0;
            break;
          }
          // Subtracting one makes today count as the first day: Within 1 day gives a start of
          // Today, and Within 7 days starts 6 days back. A count of 0 goes negative and the rule
          // is dropped.
          days--;
          if( days < 0 ) {
            return "";
          }
          DateTime today_dt = Today;
          DateTime result_dt = today_dt.Subtract( new TimeSpan( days, 0, 0, 0 ) );
          dt = result_dt.ToUniversalTime(); // Original date calc. end-date: today-date
          break;
        // Other operators, such as After and Before, compare against the date parsed from the
        // value.
        default:
          dt = StringFunctions.ParseDynamicPlaylistConditionDate( value );
          break;
        }
        // The private overload maps Within to > and NotWithin to <=, so the two use opposite
        // comparisons against the same start date.
        value = string.Format( "'{0}'", TableUtilitiy.DateTimeStr( dt ) );
        condStr = GenFilterString( sColumn, op, value );
        return condStr;

      // Sync state is read from whether the column holds an empty string: Equal selects rows where
      // it is non-empty, and NotEqual selects rows where it is empty.
      case SmartPlaylistTarget.SYNCHRONIZED:
        switch( op ) {
        case SmartPlaylistOperatorType.Equal:     // 指定値に等しい
          condStr = string.Format( "{0} <> ''", sColumn );
          return condStr;
        case SmartPlaylistOperatorType.NotEqual:  // (!=) 指定値以外
          condStr = string.Format( "{0} = ''", sColumn );
          return condStr;
        case SmartPlaylistOperatorType.Within:      // 指定値以内
        case SmartPlaylistOperatorType.NotWithin:   // 指定値以外
          // Uses the same day-count rule as above, with no unit and no cap: value 1 means since
          // Today, and 0 or less drops the rule.
          days = int.Parse( value );
          days--;
          if( 0 > days ) {
            return "";
          }
          DateTime sync_today_dt = Today;
          dt = sync_today_dt.Subtract( new TimeSpan( days, 0, 0, 0 ) ).ToUniversalTime(); // Original date calc. end-date: now
          break;
        default:
          dt = StringFunctions.ParseDynamicPlaylistConditionDate( value );
          break;
        }
        value = string.Format( "'{0}'", TableUtilitiy.DateTimeStr( dt ) );
        condStr = GenFilterString( sColumn, op, value );
        return condStr;
      case SmartPlaylistTarget.AnalyzedResult:
        // The value is a comma-separated list of selectable value names; NotEqual first swaps it
        // for the names not listed, so the result is an or over the remaining ones.
        List<string> strSnaviConditions = new List<string>();
        string analyzed = rec.Value;
        if( rec.Operator == SmartPlaylistOperatorType.NotEqual ) {
          analyzed = InvertAnalyzedResult( analyzed );
        }
        if( !string.IsNullOrEmpty( analyzed ) ) {
          foreach( string sVal in analyzed.Split( ',' ) ) {
            // Names that fail to parse as SmartPlaylistSelectableValue, including names differing
            // in case, are skipped silently.
            try {
              SmartPlaylistSelectableValue selValue;
              parseEnum( out selValue, sVal );
              strSnaviConditions.Add( TableUtilitiy.GenerateSoundNavigator( selValue ) );
            } catch( Exception ) {
            }
          }
        }
        if( 0 < strSnaviConditions.Count ) {
          condStr = TableUtilitiy.JoinConditions( "or", strSnaviConditions.ToArray() );
        } else {
          // With no usable names, the condition falls back to rows whose _SOM_X is 0 or null.
          condStr = TableUtilitiy.JoinConditions( "or", new string[] { "_SOM_X=0", "_SOM_X is null" } );
        }
        return condStr;
      default:
        // Any other target compares the column converted to a string, so its values can also take
        // like patterns.
        sColumn = string.Format( @"Convert( {0}, 'System.String' )", rec.Target );
        break;
      }
      // For an empty value, Included compares against a freshly generated GUID, which in practice
      // matches no row. NotIncluded adds no condition, Equal and NotEqual compare with the empty
      // string, and other operators give an empty string.
      if( string.IsNullOrEmpty( value ) ) {
        switch( op ) {
        case SmartPlaylistOperatorType.Included:
          condStr = string.Format( "{0} = '{1}'", sColumn, Guid.NewGuid().ToString() );
          break;
        case SmartPlaylistOperatorType.NotIncluded:
          condStr = string.Empty;
          break;
        case SmartPlaylistOperatorType.Equal:
          condStr = string.Format( "{0} = '{1}'", sColumn, value );
          break;
        case SmartPlaylistOperatorType.NotEqual:
          condStr = string.Format( "{0} <> '{1}'", sColumn, value );
          break;
        }
        return condStr;
      } else if( op == SmartPlaylistOperatorType.Included || op == SmartPlaylistOperatorType.NotIncluded ) {
        value = string.Format( "'%{0}%'", TableUtilitiy.dbEsc( value, true ) );
      } else {
        value = string.Format( "'{0}'", TableUtilitiy.dbEsc( value, false ) );
      }

      condStr = GenFilterString( sColumn, op, value );
      return condStr;
    }

    /// <summary>
    /// Attaches the operator to an already formatted column and value, so sValue must arrive quoted
    /// or numeric; operators not listed give an empty string.
    /// </summary>
    private static string GenFilterString( string sColumn, SmartPlaylistOperatorType op, string sValue ) {
      string condStr = string.Empty;
      switch( op ) {
      case SmartPlaylistOperatorType.Included:       // 指定値を含む
        condStr = string.Format( "{0} like {1}", sColumn, sValue );
        break;
      case SmartPlaylistOperatorType.NotIncluded:    // 指定値を含まない
        condStr = string.Format( "not({0} like {1})", sColumn, sValue );
        break;
      case SmartPlaylistOperatorType.Equal:          // 指定値に等しい
        condStr = string.Format( "{0} = {1}", sColumn, sValue );
        break;
      case SmartPlaylistOperatorType.NotEqual:       // 指定値以外
        condStr = string.Format( "{0} <> {1}", sColumn, sValue );
        break;
      case SmartPlaylistOperatorType.Bigger:         // より大きい
      case SmartPlaylistOperatorType.After:          // 日付より後
      // Within shares > with Bigger and After because the date passed in is the window's start.
      case SmartPlaylistOperatorType.Within:         // 指定値以内
        condStr = string.Format( "{0} > {1}", sColumn, sValue );
        break;
      case SmartPlaylistOperatorType.Smaller:       // より小さい
      case SmartPlaylistOperatorType.Before:        // 日付より前
        condStr = string.Format( "{0} < {1}", sColumn, sValue );
        break;
      // NotWithin keeps dates on or before the start, the opposite comparison to Within.
      case SmartPlaylistOperatorType.NotWithin:     // 指定値以外
        condStr = string.Format( "{0} <= {1}", sColumn, sValue );
        break;
      }
      return condStr;
    }

    /// <summary>
    /// フィルター文字列を生成
    /// </summary>
    /// <param name="prop">プロパティ</param>
    /// <returns></returns>
    public static string GenFilterString( SmartPlaylistProperty prop ) {
      if( !prop.UseRules ) {
        return TableUtilitiy.GenSongFilter();
      }

      List<string> conds = new List<string>();
      foreach( SmartPlaylistRuleRecord rec in prop.Rules ) {
        if( rec.UseCondition ) {
          string cond = string.Empty;
          try {
            cond = GenFilterString( rec ).Trim();
          } catch( Exception ) {
          }
          if( cond != string.Empty ) {
            conds.Add( string.Format( "({0})", cond ) );
          }
        }
      }

      // AndMatch decides whether every rule must hold or any one rule is enough.
      string sOperator = prop.AndMatch ? " and " : " or ";
      string rule_cond = string.Join( sOperator, conds.ToArray() );
      return TableUtilitiy.JoinConditions( "and", rule_cond, TableUtilitiy.GenSongFilter() );
    }

    /// <summary>
    /// ソート文字列を生成
    /// </summary>
    /// <param name="prop">プロパティ</param>
    /// <returns></returns>
    public static string GenSortString( SmartPlaylistProperty prop ) {
      string sortStr = string.Empty;
      switch( prop.SortOrder ) {
      // Album order also sorts by track so songs keep their album order; reversing flips both
      // keys.
      case SmartPlaylistSortOrderType.ALBUM_NAME:
        if( prop.SortOrderReverce ) {
          sortStr = "ALBUM_NAME desc, ALBUM_TRACK desc";
        } else {
          sortStr = "ALBUM_NAME, ALBUM_TRACK";
        }
        break;
      case SmartPlaylistSortOrderType.ARTIST_NAME:
      case SmartPlaylistSortOrderType.GENRE_NAME:
      case SmartPlaylistSortOrderType.YEAR:
      case SmartPlaylistSortOrderType.CREATED:
        // string.Concat on the enum gives its name, which is used directly as the column name.
        sortStr = string.Concat( prop.SortOrder );
        if( prop.SortOrderReverce ) {
          sortStr += " desc";
        }
        break;
      case SmartPlaylistSortOrderType.USER_RATING:
        // users want to default to DESC on this non-intuitive
        // scale, in contrast with all of the others above.
        sortStr = string.Concat( prop.SortOrder );
        if( ! prop.SortOrderReverce ) {
          sortStr += " desc";
        }
        break;
      // The seed fixes the order, so the same seed reproduces the same shuffle.
      case SmartPlaylistSortOrderType.Random:
        sortStr = GenRandomSortOrder( prop.RandomSeed );
        break;
      case SmartPlaylistSortOrderType.None:
      default:
        break;
      }
      return sortStr;
    }

    /// <summary>
    /// 変数の値を交換します。
    /// </summary>
    /// <typeparam name="T">交換する変数の型</typeparam>
    /// <param name="a">交換する変数1</param>
    /// <param name="b">交換する変数2</param>
    private static void swap<T>( ref T a, ref T b ) {
      T tmp = a;
      a = b;
      b = tmp;
    }

    /// <summary>
    /// 文字列をenum型に変換する
    /// </summary>
    /// <typeparam name="T">変換する型</typeparam>
    /// <param name="rVal">変換の結果出力されるenum型</param>
    /// <param name="sVal">変換前の文字列</param>
    /// <returns>変換結果されたrValと同一の値</returns>
    private static T parseEnum<T>( out T rVal, string sVal ) {
      rVal = (T)System.Enum.Parse( typeof( T ), sVal );
      return rVal;
    }

    /// <summary>
    /// Returns four distinct _SONG_ID_ column names joined with commas, picked by the seed. The
    /// table is a fresh local copy on each call, and the loop swaps each of the first four slots
    /// with any slot, which keeps the entries distinct. System.Random with a fixed seed gives the
    /// same picks each time, and numbers get two digits, e.g. 5 becomes _SONG_ID_05.
    /// </summary>
    public static string GenRandomSortOrder( int seed ) {
      var a = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 10, 11, 12, 13, 15, 16, 17, 18, 20, 21, 22, 23, 25,
        26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36 };
      var r = new Random( seed );
      for( int i = 0; i < 4; i++ ) {
        swap<int>( ref a[i], ref a[r.Next( a.Length )] );
      }
      var b = new string[4];
      for( int i = 0; i < 4; i++ ) {
        b[i] = string.Format( "_SONG_ID_{0:D02}", a[i] );
      }
      return string.Join( ", ", b );
    }

    /// <summary>
    /// XML文字列へ変換する
    /// </summary>
    /// <param name="prop">プロパティ</param>
    /// <returns></returns>
    public static string ToString( SmartPlaylistProperty prop ) {
      var sProp = string.Empty;
      using( var sw = new StringWriter() ) {
        var xs = new XmlSerializer( typeof( SmartPlaylistProperty ) );
        xs.Serialize( sw, prop );
        sw.Flush();
        sw.Close();
        sProp = sw.ToString();
      }

      return sProp;
    }

    /// <summary>
    /// XML文字列から変換する
    /// </summary>
    /// <param name="sProp">文字列</param>
    /// <returns></returns>
    public static SmartPlaylistProperty FromString( string sProp ) {
      SmartPlaylistProperty prop = null;
      using( var sr = new StringReader( sProp ) ) {
        var rs = new XmlReaderSettings();
        // Whitespace nodes are kept by the reader rather than skipped.
        rs.IgnoreWhitespace = false;
        var xr = XmlReader.Create( sr, rs );
        var xs = new XmlSerializer( typeof( SmartPlaylistProperty ) );
        try {
          prop = (SmartPlaylistProperty)xs.Deserialize( xr );
        }
        catch( InvalidOperationException e ) {
          ExceptionLog.Write( e, "Deserialize error on SmartPlaylistFunction.FromString. use default." );
          prop = new SmartPlaylistProperty();
        }
      }

      return prop;
    }

    /// <summary>
    /// Maps a comma-separated name list to an OR of bit flags. Names must match exactly, with no
    /// trimming or case folding, and unknown or repeated names add nothing; e.g. Calm,Urban gives 8
    /// | 256 = 264.
    /// </summary>
    public static int ConvAnalyzeStrToValue( string strNames ) {
      Dictionary<string, int> dicVal = new Dictionary<string, int>() { 
        {SmartPlaylistSelectableValue.Silent.ToString(), (1<< 0) },   // 1
        {SmartPlaylistSelectableValue.Simple.ToString(), (1<< 1) },   // 2
        {SmartPlaylistSelectableValue.Velvety.ToString(),(1<< 2) },   // 4
        {SmartPlaylistSelectableValue.Calm.ToString(), (1<< 3) },     // 8
        {SmartPlaylistSelectableValue.Amber.ToString(), (1<< 4) },    // 16
        {SmartPlaylistSelectableValue.Orthodox.ToString(), (1<< 5) }, // 32
        {SmartPlaylistSelectableValue.Upbeat.ToString(), (1 << 6) },  // 64
        {SmartPlaylistSelectableValue.Drift.ToString(), (1 << 7) },   // 128
        {SmartPlaylistSelectableValue.Urban.ToString(), (1 << 8) },   // 256
        {SmartPlaylistSelectableValue.Sync.ToString(), (1 << 9) },    // 512
        {SmartPlaylistSelectableValue.Sledge.ToString(), (1 << 10) }, // 1024
        {SmartPlaylistSelectableValue.Powerful.ToString(), (1<<11) }, // 2048
        {SmartPlaylistSelectableValue.Crazy.ToString(), (1 << 12) }   // 4096
      };

      int iVal = 0;
      foreach( string val in strNames.Split( ',' ) ) {
        if( dicVal.ContainsKey( val ) ) {
          iVal |= (int)( dicVal[val] );
        }
      }
      return iVal;
    }

    /// <summary>
    /// Reverses ConvAnalyzeStrToValue: array index i holds the name for bit i.
    /// </summary>
    public static string ConvAnalyzeValueToStr( int value ) {
      string[] dicStr = new string[] { 
        SmartPlaylistSelectableValue.Silent.ToString(),
        SmartPlaylistSelectableValue.Simple.ToString(),
        SmartPlaylistSelectableValue.Velvety.ToString(),
        SmartPlaylistSelectableValue.Calm.ToString(),
        SmartPlaylistSelectableValue.Amber.ToString(),
        SmartPlaylistSelectableValue.Orthodox.ToString(),
        SmartPlaylistSelectableValue.Upbeat.ToString(),
        SmartPlaylistSelectableValue.Drift.ToString(),
        SmartPlaylistSelectableValue.Urban.ToString(),
        SmartPlaylistSelectableValue.Sync.ToString(),
        SmartPlaylistSelectableValue.Sledge.ToString(),
        SmartPlaylistSelectableValue.Powerful.ToString(),
        SmartPlaylistSelectableValue.Crazy.ToString()
      };
      List<string> lstNames = new List<string>();
      // Shifts the value right one bit per step and stops once no bits remain or all 13 names are
      // checked, so bits above bit 12 are ignored; e.g. 264 gives Calm,Urban and 0 gives an empty
      // string.
      for( int i = 0; ( 0 != value && i < dicStr.Length ); value >>= 1, i++ ) {
        if( ( value & 1 ) == 1 ) {
          lstNames.Add( dicStr[i] );
        }
      }

      if( lstNames.Count < 1 ) {
        return String.Empty;
      } else {
        return string.Join( ",", lstNames.ToArray() );
      }
    }

    /// <summary>
    /// AnalyzedResultの値から他のAnalyzedResultとなるValueを返す
    /// </summary>
    /// <param name="recValue"></param>
    /// <returns></returns>
    public static string InvertAnalyzedResult( string recValue ) {
      Dictionary<string, bool> dicStr = new Dictionary<string, bool>( StringComparer.OrdinalIgnoreCase ){{ SmartPlaylistSelectableValue.Silent.ToString(), true},
                                      { SmartPlaylistSelectableValue.Simple.ToString(), true},
                                      { SmartPlaylistSelectableValue.Velvety.ToString(), true},
                                      { SmartPlaylistSelectableValue.Calm.ToString(), true},
                                      { SmartPlaylistSelectableValue.Amber.ToString(), true},
                                      { SmartPlaylistSelectableValue.Orthodox.ToString(), true},
                                      { SmartPlaylistSelectableValue.Upbeat.ToString(), true},
                                      { SmartPlaylistSelectableValue.Drift.ToString(), true},
                                      { SmartPlaylistSelectableValue.Urban.ToString(), true},
                                      { SmartPlaylistSelectableValue.Sync.ToString(), true},
                                      { SmartPlaylistSelectableValue.Sledge.ToString(), true},
                                      { SmartPlaylistSelectableValue.Powerful.ToString(), true},
                                      { SmartPlaylistSelectableValue.Crazy.ToString(), true}
      };

      // Empty entries from doubled or trailing commas are skipped.
      foreach( string val in recValue.Split( ',' ) ) {
        if( string.IsNullOrEmpty( val ) ) {
          continue;
        }
        string tVal = val.Trim();
        if( dicStr.ContainsKey( tVal ) ) {
          // 値が存在すれば除外を記録
          dicStr[tVal] = false;
        }
      }
      // 除外対象を取り出し文字列に
      List<string> lstNames = new List<string>();
      foreach( string strKey in dicStr.Keys ) {
        if( dicStr[strKey] ) {
          lstNames.Add( strKey );
        }
      }

      return string.Join( ",", lstNames.ToArray() );
    }

  }


}
