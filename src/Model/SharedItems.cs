/*
 * Shapes for a JSON listing that holds a list of folders and a list of files. Each item carries
 * ids, names, timestamps and a Permissions block of yes/no flags, and files also carry a Hash and
 * lock and mail fields. Many fields are typed object so that a JSON null, a number or a string can
 * all be read into them. With Newtonsoft.Json, a key missing from the JSON leaves the matching
 * property at its default: null for lists and objects, 0 for ints, false for bools. The nested
 * classes are public, but SharedItems itself has no access modifier, so it is internal.
 */
using System.Collections.Generic;

namespace IxneTra.Model
{
    class SharedItems
    {
        public class VisibleColumn
        {
            public string field { get; set; }
        }
        /// <summary>
        /// An absent flag reads as false, so a missing permissions entry denies nothing explicitly
        /// but grants nothing either.
        /// </summary>
        public class Permissions
        {
            public bool canView { get; set; }
            public bool canUpdate { get; set; }
            public bool canDelete { get; set; }
            public bool canDownload { get; set; }
            public bool canCreateFolder { get; set; }
            public bool canCreateFile { get; set; }
            public bool canShare { get; set; }
            public bool canSharePreview { get; set; }
            public bool canUpdateRetention { get; set; }
        }
        public class Folder
        {
            public int id { get; set; }
            /// <summary>
            /// object, not int like folderList.parentId, so a JSON null can be read here.
            /// </summary>
            public object parentId { get; set; }
            public int accountId { get; set; }
            public string name { get; set; }
            public IList<VisibleColumn> visibleColumns { get; set; }
            public int size { get; set; }
            public int createdAt { get; set; }
            public int updatedAt { get; set; }
            public object deletedAt { get; set; }
            public object purgeTime { get; set; }
            public object retention { get; set; }
            public object activeRetention { get; set; }
            public Permissions permissions { get; set; }
        }
        public class Hash
        {
            public string md5 { get; set; }
            public string sha256 { get; set; }
        }
        public class File
        {
            public int id { get; set; }
            public object folderId { get; set; }
            public int accountId { get; set; }
            public string name { get; set; }
            public string filename { get; set; }
            public string extension { get; set; }
            public string mimeType { get; set; }
            /// <summary>
            /// A string here, while Folder.size is an int, so code that adds file sizes must parse
            /// this first.
            /// </summary>
            public string size { get; set; }
            public object number { get; set; }
            public object date { get; set; }
            public int versionId { get; set; }
            public object dueDate { get; set; }
            public object note { get; set; }
            /// <summary>
            /// isLocked is a bool, but the lock details beside it are untyped and may be null.
            /// </summary>
            public bool isLocked { get; set; }
            public object lockId { get; set; }
            public object lockedBy { get; set; }
            public object lockTime { get; set; }
            public int createdAt { get; set; }
            public int updatedAt { get; set; }
            public bool previewAvailable { get; set; }
            public Hash hash { get; set; }
            public object deletedAt { get; set; }
            public object purgeTime { get; set; }
            public bool isSentByMail { get; set; }
            public object mailSender { get; set; }
            public object mailSenderName { get; set; }
            public object mailContent { get; set; }
            public object mailSubject { get; set; }
            public bool retentionIsCustom { get; set; }
            public object retentionEnd { get; set; }
            public Permissions permissions { get; set; }
        }
        /// <summary>
        /// Null, not empty, when the JSON has no folders key; the same holds for files.
        /// </summary>
        public List<Folder> folders { get; set; }
        public List<File> files { get; set; }
    }
}
