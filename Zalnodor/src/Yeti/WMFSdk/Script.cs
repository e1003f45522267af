/*
 * Holds a type, a command and an unsigned 64-bit time, each stored exactly as passed in.
 */
using System;

namespace Yeti.WMFSdk
{
	public struct Script
	{
		public String Type;
		public String Command;
		public UInt64 Time;
		public Script(String type, String command, UInt64 time)
		{
			this.Type = type;
			this.Command = command;
			this.Time = time;
		}
	}
}
