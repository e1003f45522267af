/*
 * Pairs a name with an unsigned 64-bit time, both stored as given.
 */
using System;

namespace Yeti.WMFSdk
{
    public struct Marker
    {
		public String Name;
		public UInt64 Time;
        public Marker(String name, UInt64 time)
        {
			this.Name = name;
			this.Time = time;
		}
    }
}
