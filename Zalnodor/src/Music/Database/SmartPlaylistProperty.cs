using System;
using System.Collections.Generic;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Definition of a smart playlist, stored as XML (SmartPlaylistFunction.ToString/FromString):
    /// the rules, how they combine, the limit and the sort order.
    /// </summary>
    [Serializable]
    public class SmartPlaylistProperty
    {
        private List<SmartPlaylistRuleRecord> _rules = new List<SmartPlaylistRuleRecord>();
        private bool _useRules = true;
        private bool _andMatch = true;
        private bool _exceedLimit = false;
        private SmartPlaylistLimitType _limitType = SmartPlaylistLimitType.Songs;
        private int _limitValue = 0;
        private SmartPlaylistSortOrderType _sortOrder = SmartPlaylistSortOrderType.Random;
        private bool _sortOrderReverce = false;
        private int _randomSeed = 0;
        private bool _autoUpdate = true;

        public SmartPlaylistProperty()
        {
        }

        public List<SmartPlaylistRuleRecord> Rules
        {
            get { return _rules; }
        }

        /// <summary>
        /// False selects every song and ignores the rules.
        /// </summary>
        public bool UseRules
        {
            get { return _useRules; }
            set { _useRules = value; }
        }

        /// <summary>
        /// True joins the rules with and, false with or.
        /// </summary>
        public bool AndMatch
        {
            get { return _andMatch; }
            set { _andMatch = value; }
        }

        /// <summary>
        /// True applies LimitType and LimitValue.
        /// </summary>
        public bool ExceedLimit
        {
            get { return _exceedLimit; }
            set { _exceedLimit = value; }
        }

        public SmartPlaylistLimitType LimitType
        {
            get { return _limitType; }
            set { _limitType = value; }
        }

        public int LimitValue
        {
            get { return _limitValue; }
            set { _limitValue = value; }
        }

        public SmartPlaylistSortOrderType SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public bool SortOrderReverce
        {
            get { return _sortOrderReverce; }
            set { _sortOrderReverce = value; }
        }

        /// <summary>
        /// Seed of the Random sort order.
        /// </summary>
        public int RandomSeed
        {
            get { return _randomSeed; }
            set { _randomSeed = value; }
        }

        /// <summary>
        /// True re-evaluates the rules each time the playlist is shown; false keeps the songs
        /// selected when it was made.
        /// </summary>
        public bool AutoUpdate
        {
            get { return _autoUpdate; }
            set { _autoUpdate = value; }
        }
    }
}
