/*
 * Fields to start an upload of a new file into folderId, with its size and content type.
 */
namespace IxneTra.Model
{
    public class UploadNewFile
    {
        public int folderId { get; set; }
        public string action { get; set; }
        public int fileSize { get; set; }
        public string fileName { get; set; }
        public string contentType { get; set; }
    }
}
