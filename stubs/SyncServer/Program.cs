// A stand-in replacement for the project's sync server, written from the client's side of the
// protocol (src/Storage/Connection.cs, Message.cs). Message.cs itself needs the WPF-bound
// FileUtils, so only MsgType and MessageHeader are linked; the framing is done here.
// Usage: SyncServer <port> <data folder>. Listens on 127.0.0.1; an HTTP GET of /<report key> on
// the same port answers the stored report text.
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using BB2Replayer.Storage;

int port = int.Parse(args[0]);
string dir = args[1];
string filesDir = Path.Combine(dir, "files");
string statePath = Path.Combine(dir, "state.json");
Directory.CreateDirectory(filesDir);
State state = File.Exists(statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(statePath)) : new State();
int headerSize = Marshal.SizeOf<MessageHeader>();

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SyncServer listening on 127.0.0.1:" + port + ", data in " + dir);
while (true)
{
	TcpClient client = listener.AcceptTcpClient();
	_ = Task.Run(() =>
	{
		try { using (client) Serve(client.GetStream()); }
		catch (Exception e) { Console.WriteLine("Connection ended: " + e.Message); }
	});
}

void Serve(NetworkStream stream)
{
	byte[] header = new byte[headerSize];
	stream.ReadExactly(header, 0, 4);
	if (Encoding.ASCII.GetString(header, 0, 4) == "GET ")
	{
		ServeHttp(stream);
		return;
	}
	stream.ReadExactly(header, 4, headerSize - 4);
	while (true)
	{
		MessageHeader h = MemoryMarshal.Read<MessageHeader>(header);
		byte[] payload = new byte[h.size];
		stream.ReadExactly(payload);
		Console.WriteLine("< " + (MsgType)h.type + " (" + h.size + " bytes)");
		if (!Handle(stream, (MsgType)h.type, new BinaryReader(new MemoryStream(payload))))
			return;
		stream.ReadExactly(header);
	}
}

bool Handle(Stream stream, MsgType type, BinaryReader r)
{
	switch (type)
	{
		case MsgType.Hello:
		case MsgType.ClientVersion:
			Send(stream, MsgType.ReplyOk, w => { });
			break;
		case MsgType.MyFiles:
			var missing = Md5s(r).Where(m => { lock (state) return !state.Files.ContainsKey(m); }).ToList();
			Send(stream, MsgType.WantFiles, w => missing.ForEach(m => w.Write(Convert.FromHexString(m))));
			break;
		case MsgType.SendFile:
			string md5 = Convert.ToHexStringLower(r.ReadBytes(16));
			var entry = new FileInfoEntry(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())));
			File.WriteAllBytes(Path.Combine(filesDir, md5), r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position)));
			lock (state) { state.Files[md5] = entry; Save(); }
			break;
		case MsgType.MyLeagueNames:
			int leagues = r.ReadInt32();
			lock (state)
			{
				for (int i = 0; i < leagues; i++)
					state.Leagues[r.ReadInt32()] = Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
				Save();
			}
			Send(stream, MsgType.MyLeagueNames, w =>
			{
				w.Write(state.Leagues.Count);
				foreach (var league in state.Leagues)
				{
					byte[] name = Encoding.UTF8.GetBytes(league.Value);
					w.Write(league.Key);
					w.Write(name.Length);
					w.Write(name);
				}
			});
			break;
		case MsgType.RequestLeagueFiles:
			var ids = Enumerable.Range(0, (int)r.BaseStream.Length / 4).Select(i => r.ReadInt32()).ToList();
			Send(stream, MsgType.MyFiles, w =>
			{
				foreach (var file in state.Files.Where(f => ids.Contains(f.Value.LeagueId)))
					w.Write(Convert.FromHexString(file.Key));
			});
			break;
		case MsgType.WantFiles:
			foreach (string m in Md5s(r))
			{
				FileInfoEntry f;
				lock (state) f = state.Files[m];
				byte[] name = Encoding.UTF8.GetBytes(f.FileName);
				Send(stream, MsgType.SendFile, w =>
				{
					w.Write(Convert.FromHexString(m));
					w.Write(f.LeagueId);
					w.Write(f.CompetitionId);
					w.Write(f.RoundId);
					w.Write(name.Length);
					w.Write(name);
					w.Write(File.ReadAllBytes(Path.Combine(filesDir, m)));
				});
			}
			break;
		case MsgType.MyReports:
			var lacking = Md5s(r).Where(m => { lock (state) return !state.Reports.Values.Any(rep => rep.Md5 == m); }).ToList();
			Send(stream, MsgType.WantReports, w => lacking.ForEach(m => w.Write(Convert.FromHexString(m))));
			break;
		case MsgType.SendReport:
			string reportMd5 = Convert.ToHexStringLower(r.ReadBytes(16));
			string key = Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
			var report = new ReportEntry(reportMd5, Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())));
			lock (state) { state.Reports[key] = report; Save(); }
			break;
		case MsgType.Goodbye:
			return false;
		default:
			Send(stream, MsgType.ReplyFail, w => w.Write(Encoding.UTF8.GetBytes("Unsupported message " + type)));
			break;
	}
	return true;
}

List<string> Md5s(BinaryReader r)
{
	return Enumerable.Range(0, (int)r.BaseStream.Length / 16).Select(i => Convert.ToHexStringLower(r.ReadBytes(16))).ToList();
}

void Send(Stream stream, MsgType type, Action<BinaryWriter> writePayload)
{
	var payload = new MemoryStream();
	lock (state) writePayload(new BinaryWriter(payload));
	var h = new MessageHeader { id = 1379025474, version = 1, type = (int)type, size = (int)payload.Length };
	byte[] header = new byte[headerSize];
	MemoryMarshal.Write(header, in h);
	stream.Write(header);
	stream.Write(payload.ToArray());
	Console.WriteLine("> " + type + " (" + h.size + " bytes)");
}

void ServeHttp(NetworkStream stream)
{
	var request = new StringBuilder();
	while (!request.ToString().EndsWith("\r\n\r\n"))
		request.Append((char)stream.ReadByte());
	string key = Uri.UnescapeDataString(request.ToString().Split(' ')[0].TrimStart('/'));
	ReportEntry report;
	lock (state) state.Reports.TryGetValue(key, out report);
	byte[] body = Encoding.UTF8.GetBytes(report?.Text ?? "No report " + key);
	string head = "HTTP/1.1 " + (report != null ? "200 OK" : "404 Not Found") + "\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
	stream.Write(Encoding.ASCII.GetBytes(head));
	stream.Write(body);
	Console.WriteLine("GET /" + key + (report != null ? "" : " (not found)"));
}

void Save()
{
	File.WriteAllText(statePath, JsonSerializer.Serialize(state));
}

/// <summary>What the server knows: files by md5, league names by id, reports by report key.</summary>
class State
{
	public Dictionary<string, FileInfoEntry> Files { get; set; } = new();
	public Dictionary<int, string> Leagues { get; set; } = new();
	public Dictionary<string, ReportEntry> Reports { get; set; } = new();
}

record FileInfoEntry(int LeagueId, int CompetitionId, int RoundId, string FileName);
record ReportEntry(string Md5, string Text);
