/*
 * One part of an upload: its number and length, tied to its upload by uploadId and key.
 */
namespace IxneTra.Model
{
    public class UploadPartFile
    {
        public string action { get; set; }
        public int contentLength { get; set; }
        public int partNumber { get; set; }
        public string uploadId { get; set; }
        public string key { get; set; }
    }
}
