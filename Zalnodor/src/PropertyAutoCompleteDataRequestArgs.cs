/*
 * Carries a request for auto-complete candidates: the sender fixes which kind of data is wanted,
 * and a handler fills the list.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor
{
    public class PropertyAutoCompleteDataRequestArgs : EventArgs
    {
        Zalnodor.Common.AutoCompleteDataType _type;
        List<string> _nameList;

        public PropertyAutoCompleteDataRequestArgs(Zalnodor.Common.AutoCompleteDataType type)
        {
            _type = type;
        }

        public Zalnodor.Common.AutoCompleteDataType AutoCompleteDataType
        {
            get { return _type; }
        }

        /// <summary>
        /// Stays null until a handler assigns a list.
        /// </summary>
        public List<string> AutoCompleteDataList
        {
            get { return _nameList; }
            set { _nameList = value; }
        }
    }
}
