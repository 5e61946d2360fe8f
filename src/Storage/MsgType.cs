namespace BB2Replayer.Storage
{
	/// <summary>
	/// The type field of a <see cref="MessageHeader"/>. Nothing in the code gives the numbers, so
	/// the members are numbered in order from 0.
	/// </summary>
	public enum MsgType
	{
		Hello,
		ClientVersion,
		ReplyOk,
		ReplyFail,
		Goodbye,
		MyFiles,
		WantFiles,
		MyReports,
		WantReports,
		RequestLeagueFiles,
		RequestLeagues,
		MyLeagueNames,
		SendFile,
		SendReport
	}
}
