/*
 * Declares an EasyColumn of type string. Its shorter constructors use ColumnKindType.Normal when
 * no kind is given and a null default.
 */
namespace Zalnodor.Music.Database {
	public class StrColumn:EasyColumn {
		public StrColumn(string name, ColumnKindType kind, object oDefault) : base(name, typeof(string), kind, oDefault) {
		}
		public StrColumn(string name, ColumnKindType kind) : this(name, kind, null) { }
		public StrColumn(string name, object oDefault) : this(name, ColumnKindType.Normal, oDefault) { }
		public StrColumn(string name) : this(name, ColumnKindType.Normal, null) { }
		public StrColumn() { }
	}
}
