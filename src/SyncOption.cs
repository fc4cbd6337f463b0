/*
 * Event kinds. Only the first member has an explicit value, 0, and each later member counts up by
 * one in declaration order, so reordering or inserting members changes their numbers.
 */
namespace IxneTra
{
    public enum SyncOption
    {
        // ACCOUNT
        accountSectionNew = 0,
        accountSectionDelete,

        // FOLDERS AND FILES
        folderSubfolderNew,
        folderSubfileDelete,
        fileNew,
        fileName,
        folderSubfileNew,
        folderDelete,
        folderNew,
        folderName,
        folderSubfolderRestore,
        folderRestore,
        folderSubfileRestore,
        fileRestore,
        folderSubfolderDelete,
        /// <summary>
        /// Value 15 under the counting from 0 above.
        /// </summary>
        fileMove,
        folderSubfileMove,
        folderSubfileMoveTarget,
        folderMove,
        folderSubfolderMoveTarget,
        folderSubfolderMove,
        shareNew,
        shareDelete,
        filePreviewDownload,
        /// <summary>
        /// The last member, value 24, which makes 25 values in all.
        /// </summary>
        shareRole
    }
}
