/*
 * Maps key strings to the checker that decides which song and movie files are accepted; every key
 * shares one StandardTargetAvailableChecker except the 11JJN key.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor.Music.Types
{
    public class AvailableMap : Dictionary<String, IAvailableChecker>
    {
        public static readonly AvailableMap Default = new AvailableMap();
        public AvailableMap()
        {
            IAvailableChecker standardTargetChecker = new StandardTargetAvailableChecker();

            // Keys compare ordinally and case-sensitively, and the empty string is a key; a
            // duplicate Add would throw ArgumentException.
            this.Add("", standardTargetChecker);
            this.Add("07", standardTargetChecker);
            this.Add("07.5", standardTargetChecker);
            this.Add("08", standardTargetChecker);
            this.Add("08TOS", standardTargetChecker);
            this.Add("09", standardTargetChecker);
            this.Add("09WWN", standardTargetChecker);
            this.Add("ACDrive", standardTargetChecker);

            this.Add("11JJN", new Type_11JJN_AvailableChecker());
        }
    }
}
