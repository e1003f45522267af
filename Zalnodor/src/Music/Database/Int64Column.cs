/*
 * Declares an EasyColumn of type Int64. Its shorter constructors chain to the full one, using
 * ColumnKindType.Normal when no kind is given and null when no default is given.
 */
using System;

namespace Zalnodor.Music.Database {
	public class Int64Column : EasyColumn {
		public Int64Column(string name, ColumnKindType kind, object oDefault)
			: base(name, typeof(Int64), kind, oDefault) {
		}
		public Int64Column(string name, ColumnKindType kind)
			: this(name, kind, null) {
		}
		public Int64Column(string name, object oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public Int64Column(string name, long oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public Int64Column(string name)
			: this(name, ColumnKindType.Normal, null) {
		}
		public Int64Column() {
		}
	}
}
