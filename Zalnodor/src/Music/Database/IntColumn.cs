/*
 * Declares an EasyColumn of type int. Its shorter constructors chain to the full one, using
 * ColumnKindType.Normal when no kind is given and a null default.
 */
namespace Zalnodor.Music.Database {
	public class IntColumn : EasyColumn {
		public IntColumn(string name, ColumnKindType kind, object oDefault)
			: base(name, typeof(int), kind, oDefault) {
		}
		public IntColumn(string name, ColumnKindType kind)
			: this(name, kind, null) {
		}
		public IntColumn(string name, object oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public IntColumn(string name, int oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public IntColumn(string name)
			: this(name, ColumnKindType.Normal, null) {
		}
		public IntColumn() {
		}
	}
}
