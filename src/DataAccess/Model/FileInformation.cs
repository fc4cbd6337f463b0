/*
 * One FileInformation table row: an id paired with a file's name and path.
 */
namespace IxneTra.DataAccess.Model
{
    public class FileInformation
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
