using System.Runtime.InteropServices;

namespace BB2Replayer.Storage
{
	/// <summary>
	/// The fixed header in front of every message: protocol id, protocol version, <see cref="MsgType"/>
	/// and payload size in bytes. Packed, so it goes out as 14 bytes with no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct MessageHeader
	{
		public int id;
		public ushort version;
		public int type;
		public int size;
	}
}
