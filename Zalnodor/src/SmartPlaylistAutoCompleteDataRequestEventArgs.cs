using System;
using System.Collections.Generic;
using Zalnodor.Music.Database;

namespace Zalnodor
{
    /// <summary>
    /// Asks the handler for auto-complete values of one rule target. The handler fills
    /// AutoCompleteDataList.
    /// </summary>
    public class SmartPlaylistAutoCompleteDataRequestEventArgs : EventArgs
    {
        SmartPlaylistTarget _target;
        List<string> _nameList;

        public SmartPlaylistAutoCompleteDataRequestEventArgs(SmartPlaylistTarget target)
        {
            _target = target;
        }

        public SmartPlaylistTarget SmartPlaylistTarget
        {
            get { return _target; }
        }

        /// <summary>
        /// Stays null unless a handler sets it.
        /// </summary>
        public List<string> AutoCompleteDataList
        {
            get { return _nameList; }
            set { _nameList = value; }
        }
    }
}
