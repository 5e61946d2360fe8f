using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using BB2Replayer.Utils;

namespace BB2Replayer.Storage
{
	/// <summary>
	/// Holds one header and an optional payload. Each Create method overwrites the header's id,
	/// version, type and size fields.
	/// </summary>
	class Message
	{
		public const int MD5_BYTE_SIZE = 16;

		MessageHeader msgHeader;
		byte[] data;

		int protocolId = 1379025474;
		ushort protocolVersion = 1;


		public Message()
		{
			this.msgHeader = new MessageHeader();
		}

		/// <summary>
		/// Sets the header of the message
		/// </summary>
		/// <param name="bytes">The byte array that represents the header. The length has to match the size of the <see cref="MessageHeader"/> struct.</param>
		public void SetHeader(byte[] bytes)
		{
			// Pinning keeps the array from moving while its address is read. The array must hold
			// at least GetHeaderSize() bytes.
			GCHandle pinnedPacket = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			msgHeader = (MessageHeader)Marshal.PtrToStructure(
				pinnedPacket.AddrOfPinnedObject(), typeof(MessageHeader));
			pinnedPacket.Free();
		}

		/// <summary>
		/// Gets the <see cref="MsgType"/> of the message
		/// </summary>
		/// <returns>A <see cref="MsgType"/> that represents the type of the message</returns>
		public MsgType GetMsgType()
		{
			try
			{
				return (MsgType)msgHeader.type;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Gets the size of the header
		/// </summary>
		/// <returns>The size of the header in bytes</returns>
		public int GetHeaderSize()
		{
			return Marshal.SizeOf(msgHeader);
		}

		/// <summary>
		/// Gets the size of the payload
		/// </summary>
		/// <returns>The size of the payload in bytes</returns>
		public int GetPayloadSize()
		{
			return msgHeader.size;
		}

		/// <summary>
		/// Allocates a new buffer for the payload with a specific size
		/// </summary>
		/// <param name="size">The size of the buffer in bytes</param>
		/// <returns>The newly allocated payload buffer array of bytes</returns>
		public byte[] AllocateNewPayloadBuffer(int size)
		{
			// Only replaces the payload array and leaves the header's size field unchanged. After
			// SetHeader, GetPayloadSize gives the length to allocate for the incoming payload.
			this.data = new byte[size];
			return this.data;
		}

		/// <summary>
		/// Gets the current payload buffer
		/// </summary>
		/// <returns>The current payload buffer</returns>
		public byte[] GetPayloadBuffer()
		{
			return this.data;
		}

		/// <summary>
		/// Gets the full message buffer that contains the message header and the payload
		/// </summary>
		/// <returns>An array of bytes containing information about the header and possibly a payload</returns>
		public byte[] GetMessageBuffer()
		{
			// The header is written with its stored size field as is, while the whole data array
			// is appended. The two match only when the size field was set for this payload.
			int headerSize = Marshal.SizeOf(msgHeader);
			int bufferSize = headerSize;

			if (this.data != null)
			{
				bufferSize += data.Length;
			}

			//Allocate the auxiliary byte buffer and the memory space.
			byte[] bytes = new byte[bufferSize];
			IntPtr mem = Marshal.AllocHGlobal(headerSize);
			Marshal.StructureToPtr(msgHeader, mem, true);

			// We get the byte array from the unmanaged memory area.
			Marshal.Copy(mem, bytes, 0, headerSize);
			Marshal.FreeHGlobal(mem);

			if (this.data != null)
			{
				Buffer.BlockCopy(this.data, 0, bytes, headerSize, this.data.Length);
			}

			return bytes;
		}

		/// <summary>
		/// Every Create method calls this first, so a message always goes out with this protocol id
		/// and version, whatever SetHeader read before.
		/// </summary>
		void SetCommonHeaderFields()
		{
			msgHeader.id = protocolId;
			msgHeader.version = protocolVersion;
		}

		/// <summary>
		/// Creates a "Say Hello" type of message.
		/// </summary>
		public void CreateHello()
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.Hello;
			msgHeader.size = 0;
		}



		/// <summary>
		/// Creates a "Client Version" type of message.
		/// </summary>
		public void CreateClientVersion()
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.ClientVersion;
			msgHeader.size = 12;
			data = new byte[msgHeader.size];
			// GetBB2ReplayerVersion must return at least 12 bytes, or BlockCopy throws.
			Buffer.BlockCopy(FileUtils.GetBB2ReplayerVersion(), 0, data, 0, msgHeader.size);
		}

		/// <summary>
		/// Creates a "Goodbye" type of message.
		/// </summary>
		public void CreateGoodbye()
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.Goodbye;
			msgHeader.size = 0;
		}

		/// <summary>
		/// Creates a "My Files" type of message.
		/// </summary>
		/// <param name="md5s">A list of md5 string values to send</param>
		public void CreateMyFiles(List<string> md5s)
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.MyFiles;
			// An empty list gives a zero-length payload, and a null list throws here.
			msgHeader.size = md5s.Count * MD5_BYTE_SIZE;
			data = new byte[msgHeader.size];

			int count = 0;
			foreach (string s in md5s)
			{
				// Each hex string must decode to at least 16 bytes or BlockCopy throws. Any bytes
				// past 16 are ignored. Hash i lands at offset i*16, so 3 hashes make a 48-byte
				// payload.
				Buffer.BlockCopy(FileUtils.GetByteArrayFromHexString(s), 0, data, count * MD5_BYTE_SIZE, MD5_BYTE_SIZE);
				count++;
			}
		}

		/// <summary>
		/// Creates a "My Reports" type of message.
		/// </summary>
		/// <param name="md5s">A list of md5 string values to send</param>
		public void CreateMyReports(List<string> md5s)
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.MyReports;
			msgHeader.size = md5s.Count * MD5_BYTE_SIZE;
			data = new byte[msgHeader.size];

			int count = 0;
			foreach (string s in md5s)
			{
				Buffer.BlockCopy(FileUtils.GetByteArrayFromHexString(s), 0, data, count * MD5_BYTE_SIZE, MD5_BYTE_SIZE);
				count++;
			}
		}

		/// <summary>
		/// Creates a "Want Files" type of message.
		/// </summary>
		/// <param name="md5s">A list of md5 string values</param>
		public void CreateWantFiles(List<string> md5s)
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.WantFiles;
			msgHeader.size = md5s.Count * MD5_BYTE_SIZE;
			data = new byte[msgHeader.size];

			int count = 0;
			foreach (string s in md5s)
			{
				Buffer.BlockCopy(FileUtils.GetByteArrayFromHexString(s), 0, data, count * MD5_BYTE_SIZE, MD5_BYTE_SIZE);
				count++;
			}
		}

		/// <summary>
		/// Creates a "Send File" type of message. Payload layout is md5, league id, competition id,
		/// round id, byte length and UTF-8 bytes of the file name, then the file contents.
		/// </summary>
		public void CreateSendFile(string md5, int leagueId, int competitionId, int roundId, string fileName, byte[] bytes)
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.SendFile;
			byte[] nameBytes = Encoding.UTF8.GetBytes(fileName);
			msgHeader.size = MD5_BYTE_SIZE + 4 * 4 + nameBytes.Length + bytes.Length;
			data = new byte[msgHeader.size];

			int[] temp = { leagueId, competitionId, roundId, nameBytes.Length };
			Buffer.BlockCopy(FileUtils.GetByteArrayFromHexString(md5), 0, data, 0, MD5_BYTE_SIZE);
			Buffer.BlockCopy(temp, 0, data, MD5_BYTE_SIZE, 4 * 4);
			Buffer.BlockCopy(nameBytes, 0, data, MD5_BYTE_SIZE + 4 * 4, nameBytes.Length);
			Buffer.BlockCopy(bytes, 0, data, MD5_BYTE_SIZE + 4 * 4 + nameBytes.Length, bytes.Length);
		}

		/// <summary>
		/// Reads the payload of a "Send File" message, as laid out by <see cref="CreateSendFile"/>.
		/// </summary>
		/// <returns>The file contents</returns>
		public byte[] ReadSendFile(out string md5, out int leagueId, out int competitionId, out int roundId, out string fileName)
		{
			byte[] md5Bytes = new byte[MD5_BYTE_SIZE];
			Buffer.BlockCopy(data, 0, md5Bytes, 0, MD5_BYTE_SIZE);
			md5 = FileUtils.GetStringFromByteArray(md5Bytes);
			leagueId = BitConverter.ToInt32(data, MD5_BYTE_SIZE);
			competitionId = BitConverter.ToInt32(data, MD5_BYTE_SIZE + 4);
			roundId = BitConverter.ToInt32(data, MD5_BYTE_SIZE + 8);
			int nameSize = BitConverter.ToInt32(data, MD5_BYTE_SIZE + 12);
			fileName = Encoding.UTF8.GetString(data, MD5_BYTE_SIZE + 4 * 4, nameSize);

			byte[] bytes = new byte[data.Length - MD5_BYTE_SIZE - 4 * 4 - nameSize];
			Buffer.BlockCopy(data, MD5_BYTE_SIZE + 4 * 4 + nameSize, bytes, 0, bytes.Length);
			return bytes;
		}

		/// <summary>
		/// Creates a "Send Report" type of message. Payload layout is md5, then byte length and
		/// UTF-8 bytes of the report key, then byte length and UTF-8 bytes of the report text.
		/// </summary>
		/// <param name="report">The report to send</param>
		public void CreateSendReport(Database.Report report)
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.SendReport;
			byte[] keyBytes = Encoding.UTF8.GetBytes(report.GetReportKey());
			byte[] textBytes = Encoding.UTF8.GetBytes(report.Text);
			msgHeader.size = MD5_BYTE_SIZE + 4 + keyBytes.Length + 4 + textBytes.Length;
			data = new byte[msgHeader.size];

			int[] temp = { keyBytes.Length, textBytes.Length };
			Buffer.BlockCopy(FileUtils.GetByteArrayFromHexString(report.Md5), 0, data, 0, MD5_BYTE_SIZE);
			Buffer.BlockCopy(temp, 0, data, MD5_BYTE_SIZE, 4);
			Buffer.BlockCopy(keyBytes, 0, data, MD5_BYTE_SIZE + 4, keyBytes.Length);
			Buffer.BlockCopy(temp, 4, data, MD5_BYTE_SIZE + 4 + keyBytes.Length, 4);
			Buffer.BlockCopy(textBytes, 0, data, MD5_BYTE_SIZE + 4 + keyBytes.Length + 4, textBytes.Length);
		}

		/// <summary>
		/// Creates a "Request League Files" type of message.
		/// </summary>
		/// <param name="leagues">A list of integers representing the league ids</param>
		public void CreateRequestLeagueFiles(List<int> leagues)
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.RequestLeagueFiles;
			msgHeader.size = leagues.Count * 4;
			data = new byte[msgHeader.size];

			for (int i = 0; i < leagues.Count; i++)
			{
				unsafe
				{
					// Writes each id in machine byte order at offset i*4. For 3 leagues the
					// payload is 12 bytes.
					fixed (byte* byteBuffer = &data[i*4])
					{
						*(int*)byteBuffer = leagues[i];
					}
				}
			}
		}

		/// <summary>
		/// Creates a "Request Leagues" type of message.
		/// </summary>
		public void CreateRequestLeagues()
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.RequestLeagues;
			msgHeader.size = 0;
		}

		/// <summary>
		/// Creates a "My League Names" type of message.
		/// </summary>
		/// <param name="list">A list with a pair representing the id and the name of a league</param>
		public void CreateMyLeagueNames(List<KeyValuePair<int, string>> list)
		{
			SetCommonHeaderFields();
			msgHeader.type = (int)MsgType.MyLeagueNames;
			msgHeader.size = 4; // we need to keep the size so the receiver knows what to expect (4 bytes int).
			msgHeader.size += 4 * list.Count; // We also need to calculate the size the int (4 bytes) we'll need to send for each key.
			msgHeader.size += 4 * list.Count; // We also need to keep the to-be-sent sizes of each string (4 bytes int).

			foreach (KeyValuePair<int, string> entry in list)
			{
				// We add the size of each name in (UTF8) bytes.
				msgHeader.size += Encoding.UTF8.GetByteCount(entry.Value);
			}

			// Payload layout is count, then per entry key, byte length and UTF-8 name bytes. For
			// names "ab" and "c" the size is 4 + 2*4 + 2*4 + 2 + 1 = 23 bytes.
			data = new byte[msgHeader.size];
			int globalCount = 0;

			int[] temp = { 0 };
			temp[0] = list.Count;
			// BlockCopy from an int array writes the four bytes in the machine's own byte order,
			// as the league ids below do.
			System.Buffer.BlockCopy(temp, 0, data, globalCount, 4);
			globalCount += 4;

			foreach (KeyValuePair<int, string> entry in list)
			{
				byte[] nameBytes = Encoding.UTF8.GetBytes(entry.Value);
				temp[0] = entry.Key;
				System.Buffer.BlockCopy(temp, 0, data, globalCount, 4);
				globalCount += 4;
				temp[0] = nameBytes.Length;
				System.Buffer.BlockCopy(temp, 0, data, globalCount, 4);
				globalCount += 4;

				System.Buffer.BlockCopy(nameBytes, 0, data, globalCount, nameBytes.Length);
				globalCount += nameBytes.Length;
			}
		}
	}
}
