/*
 * Holds process-wide sync flags and a shared queue of pending file system changes, and answers
 * lookups against that queue. Paths are compared after "//" and "/" become "\", so slash spellings
 * of one path match. ContainsPath and GetIndexToInsert climb from a path toward its ancestors, one
 * folder per recursive call, looking for a Created entry, and stop once the parent of the current
 * path is named Norvinix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxneTra
{
    public class Global
    {
        public static bool isUserLogin { get; set; }
        public static bool isSyncing;
        public static bool isSyncingEnabled { get; set; }
        public static bool IsOfflineCheckDone { get; set; } = false;
        /// <summary>
        /// Every lookup in this class scans this list linearly, in insertion order.
        /// </summary>
        public static List<ChangesCollection> ChangesCollections { get; set; } = new List<ChangesCollection>();


        /// <summary>
        /// Matches on the normalized path and the change type. Any exception, such as an entry with
        /// a null FullName, yields false instead of reaching the caller.
        /// </summary>
        public static bool Contains(string FullName, WatcherChangeTypes type)
        {
            try
            {

                if (ChangesCollections.Any(o => o.FullName.Replace("//","\\").Replace("/","\\") == FullName.Replace("//", "\\").Replace("/", "\\")
                    && o.Type == type
                    ))
                    return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Walks up one folder per call until the parent is "Norvinix", returning true if any
        /// ancestor has a pending Created entry.
        /// </summary>
        public static bool ContainsPath(string pathToSearch)
        {
            //until parent Norvinix folder
            if (Common.GetLastFolder(Common.RemoveLastFolder(pathToSearch)) == "Norvinix")
                return false;

            if (ChangesCollections.Any(o => o.FullName.Replace("//", "\\").Replace("/", "\\") == pathToSearch.Replace("//", "\\").Replace("/", "\\")
            && o.Type == WatcherChangeTypes.Created
                    ))
                return true;

            return ContainsPath(Common.RemoveLastFolder(pathToSearch));
        }


        /// <summary>
        /// Same upward walk as ContainsPath, but returns the list index of the nearest ancestor's
        /// Created entry, or -1 once the "Norvinix" parent is reached.
        /// </summary>
        public static int GetIndexToInsert(string pathToSearch)
        {
            //until parent Norvinix folder
            if (Common.GetLastFolder(Common.RemoveLastFolder(pathToSearch)) == "Norvinix")
                return -1;

            // SingleOrDefault throws if two Created entries share this path. This method has no
            // catch, unlike the Contains overloads, so that exception reaches the caller.
            ChangesCollection changesCollection = ChangesCollections.SingleOrDefault(o => o.FullName.Replace("//", "\\").Replace("/", "\\") == pathToSearch.Replace("//", "\\").Replace("/", "\\")
                    && o.Type == WatcherChangeTypes.Created
                    );

            if (changesCollection != null)
                return ChangesCollections.IndexOf(changesCollection);
            

            // No match here, so retry with the parent path; the recursion ends at the Norvinix
            // check above.
            return GetIndexToInsert(Common.RemoveLastFolder(pathToSearch));
        }
        /// <summary>
        /// Matches on the normalized path alone, for any change type.
        /// </summary>
        public static bool Contains(string FullName)
        {
            try
            {

                if (ChangesCollections.Any(o => o.FullName.Replace("//", "\\").Replace("/", "\\") == FullName.Replace("//", "\\").Replace("/", "\\")
                    ))
                    return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// This overload compares source and destination exactly as given, without slash
        /// normalization, and also requires the isMove flag to match.
        /// </summary>
        public static bool Contains(string source,string destination, bool isMove)
        {
            try
            {
                if (ChangesCollections.Any(o => o.FullName == source
                && o.RenameOldName == destination
                && o.isMove == isMove
                    ))
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
    /// <summary>
    /// One queued file system change. RenameOldName and isMove are read by the three-argument
    /// Contains, and client-made folders are queued with isProcessable false.
    /// </summary>
    public class ChangesCollection
    {
        public bool isFile { get; set; }
        public string FullName { get; set; }

        public string Name { get; set; }
        public string RenameOldName { get; set; }
        public bool isMove { get; set; }
        public WatcherChangeTypes Type { get; set; }
        public bool isProcessable { get; set; }


    }
}
