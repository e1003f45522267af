namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Column of type bool; the overloads only fill in Normal kind and a null default.
    /// </summary>
    public class BoolColumn : EasyColumn
    {
        public BoolColumn(string name, ColumnKindType kind, object oDefault)
            : base(name, typeof(bool), kind, oDefault)
        {
        }
        public BoolColumn(string name, ColumnKindType kind)
            : this(name, kind, null)
        {
        }
        public BoolColumn(string name, object oDefault)
            : this(name, ColumnKindType.Normal, oDefault)
        {
        }
        public BoolColumn(string name, bool oDefault)
            : this(name, ColumnKindType.Normal, oDefault)
        {
        }
        public BoolColumn(string name)
            : this(name, ColumnKindType.Normal, null)
        {
        }
        public BoolColumn()
        {
        }
    }
}
