/*
 * Declares an EasyColumn of type byte[]. Its shorter constructors chain to the full one, using
 * ColumnKindType.Normal when no kind is given and a null default.
 */
namespace Zalnodor.Music.Database {
	public class BlobColumn : EasyColumn {
		public BlobColumn(string name, ColumnKindType kind, object oDefault)
			: base(name, typeof(byte[]), kind, oDefault) {
		}
		public BlobColumn(string name, ColumnKindType kind)
			: this(name, kind, null) {
		}
		public BlobColumn(string name, object oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public BlobColumn(string name)
			: this(name, ColumnKindType.Normal, null) {
		}
		public BlobColumn() {
		}
	}
}
