/*
 * Declares an EasyColumn of type System.DateTime. Its shorter constructors chain to the full one,
 * using ColumnKindType.Normal when no kind is given and null when no default is given.
 */
using System;

namespace Zalnodor.Music.Database {
	public class DateColumn:EasyColumn {
		public DateColumn(string name, ColumnKindType kind, object oDefault)
			: base(name, typeof(System.DateTime), kind, oDefault) {
		}
		public DateColumn(string name, ColumnKindType kind)
			: this(name, kind, null) {
		}
		public DateColumn(string name, object oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public DateColumn(string name, DateTime oDefault)
			: this(name, ColumnKindType.Normal, oDefault) {
		}
		public DateColumn(string name)
			: this(name, ColumnKindType.Normal, null) {
		}
		public DateColumn() {
		}
	}
}
