/*
 * Fields to start an upload of a new version of fileId, with its size and content type.
 */
namespace IxneTra.Model
{
    public class UploadNewVersionFile
    {
        public int fileId { get; set; }
        public string action { get; set; }
        public int fileSize { get; set; }
        public string fileName { get; set; }
        public string contentType { get; set; }
    }
}
