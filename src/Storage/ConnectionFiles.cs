using System.Collections.Generic;
using System.IO;

namespace BB2Replayer.Storage
{
    public partial class Connection
    {
        /// <summary>
        /// Receives one SendFile message for each md5 asked for in WantFiles. Each file is written
        /// to its league, competition and round folder under the data dir and imported, and the
        /// database is saved once all are in.
        /// </summary>
        /// <param name="md5s">The md5s asked for, in the order the server sends them.</param>
        private void ReceiveReplayFiles(List<string> md5s)
        {
            for (int i = 0; i < md5s.Count; i++)
            {
                logger.SetStatusBusy("Synchronizing with server... receiving file " + (i + 1) + " of " + md5s.Count);

                Message msg = ReceiveMessageType(MsgType.SendFile);
                byte[] fileContents = msg.ReadSendFile(out string md5, out int leagueId, out int competitionId, out int roundId, out string fileName);

                string dir = settings.Current.DataDir + "/" + db.GetReplayRelPath(leagueId, competitionId, roundId);
                Directory.CreateDirectory(dir);
                string path = dir + "/" + fileName;
                File.WriteAllBytes(path, fileContents);

                logger.Log(" - Downloaded " + fileName + " (" + md5 + ")");
                var _unused_ = new Replay.ReplayParser(db.ImportFile(path), logger, false);
            }

            db.SaveDatabase();
        }
    }
}
