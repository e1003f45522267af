using System.Data;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Table, filter and sort of a view.
    /// </summary>
    public interface IDataViewParams
    {
        DataTable Table { get; set; }
        string RowFilter { get; set; }
        string Sort { get; set; }
    }
}
