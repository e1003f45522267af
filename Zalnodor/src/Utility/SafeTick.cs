/*
 * Measures milliseconds elapsed since construction or the last Reset call by storing
 * Environment.TickCount and subtracting it from the current value on each read.
 */
using System;

namespace Zalnodor.Utility
{
    public class SafeTick
    {
        private int tickStart;
        public SafeTick()
        {
            Reset();
        }
        public void Reset()
        {
            // Captures the baseline that TickCount subtracts from.
            tickStart = Environment.TickCount; 
        }
        public int TickCount
        {
            get
            {
                int tickNow = Environment.TickCount;
                if (tickStart <= tickNow)
                {
                    return tickNow - tickStart;
                }
                else 
                {
                    return tickNow - tickStart;
                }
            }
        }
    }
}
