/*
 * Declares an EasyColumn of type UInt32. Its shorter constructors chain to the full one, using
 * ColumnKindType.Normal when no kind is given and null when no default is given.
 */
using System;

namespace Zalnodor.Music.Database {
public class UIntColumn:EasyColumn {
		public UIntColumn(string name, ColumnKindType kind, object oDefault)
			: base(name, typeof(System.UInt32), kind, oDefault) {
		}
		public UIntColumn(string name, ColumnKindType kind)
			: this(name, kind, null) {
		}
		public UIntColumn(string name, object oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public UIntColumn(string name, uint oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public UIntColumn(string name)
			: this(name, ColumnKindType.Normal, null) {
		}
		public UIntColumn() {
		}
	}
}
