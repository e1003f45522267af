using System;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// One rule of a smart playlist: Target, Operator and Value, with DateUnit for date ranges.
    /// </summary>
    [Serializable]
    public class SmartPlaylistRuleRecord
    {
        /// <summary>
        /// New rules start enabled and compare AnalyzedResult for equality against an empty Value,
        /// with no date unit.
        /// </summary>
        private bool _useCondition = true;
        private SmartPlaylistTarget _target = SmartPlaylistTarget.AnalyzedResult;
        private SmartPlaylistOperatorType _operator = SmartPlaylistOperatorType.Equal;
        private string _value = string.Empty;
        private SmartPlaylistDateUnit _dateUnit = SmartPlaylistDateUnit.None;
        /// <summary>
        /// Zero until set. This class stores the seed but never reads or derives it.
        /// </summary>
        private int _randomSeed = 0;

        public SmartPlaylistRuleRecord()
        {
        }

        public bool UseCondition
        {
            get { return _useCondition; }
            set { _useCondition = value; }
        }

        public SmartPlaylistTarget Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public SmartPlaylistOperatorType Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }

        /// <summary>
        /// Value is kept as text whatever the Target. The setter accepts null and stores it as
        /// given.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public SmartPlaylistDateUnit DateUnit
        {
            get { return _dateUnit; }
            set { _dateUnit = value; }
        }

        public int RandomSeed
        {
            get { return _randomSeed; }
            set { _randomSeed = value; }
        }
    }
}
