/*
 * Supplies two IDataViewParams implementations carrying a table, a row filter and a sort order.
 * DataViewParams only stores the three values, while DataViewParamsAdapter forwards every read and
 * write to a wrapped DataView, so setting RowFilter or Sort through it changes that view's visible
 * rows and their order at once.
 */
using System.Data;

namespace Zalnodor.Music.Database
{
    public class DataViewParams : IDataViewParams
    {
        #region IDataViewParams Members
        private DataTable _Table;

        public DataTable Table
        {
            get { return _Table; }
            set { _Table = value; }
        }
        private string _RowFilter = string.Empty;

        public string RowFilter
        {
            get { return _RowFilter; }
            set { _RowFilter = value; }
        }
        private string _Sort = string.Empty;

        public string Sort
        {
            get { return _Sort; }
            set { _Sort = value; }
        }
        #endregion
    }
    public class DataViewParamsAdapter : IDataViewParams
    {
        private DataView _view;

        /// <summary>
        /// Keeps a reference to the given view rather than copying its settings, so changes made
        /// directly on the view are also seen through the adapter.
        /// </summary>
        public DataViewParamsAdapter(DataView view)
        {
            this._view = view;
        }

        /// <summary>
        /// Private, so outside code can only build an adapter around a view.
        /// </summary>
        private DataViewParamsAdapter() { }

        #region IDataViewParams Members

        public DataTable Table
        {
            get
            {
                return this._view.Table;
            }
            set
            {
                this._view.Table = value;
            }
        }

        public string RowFilter
        {
            get
            {
                return this._view.RowFilter;
            }
            set
            {
                this._view.RowFilter = value;
            }
        }

        public string Sort
        {
            get
            {
                return this._view.Sort;
            }
            set
            {
                this._view.Sort = value;
            }
        }
        #endregion
    }
}
