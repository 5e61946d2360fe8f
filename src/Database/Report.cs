/*
 * Holds a stored report with its MD5, type, id and text. GetReportKey concatenates the ReportType
 * name and Id with no separator, so an empty Id yields just the type name.
 */
using MessagePack;
using System;

namespace BB2Replayer.Database
{
    [Serializable]
    [MessagePackObject(false)]
    public class Report
    {
        [Key(0)]
        public string Md5 { get; set; } = "";
        [Key(1)]
        public ReportType Type { get; set; }
        [Key(2)]
        public string Id { get; set; }   = "";
        [Key(3)]
        public string Text { get; set; } = "";
        
        public string GetReportKey()
        { 
            return Type.ToString() + Id;
        }
    }
}
