/*
 * Turns file-system events under the working directory's Norvinix folder into entries of the
 * shared Global.ChangesCollections queue, but only while the autometicSync setting is on. The
 * watcher's handlers drop marker, temporary and hidden items, then add Created, Changed, Renamed
 * and move entries when Global.Contains reports no matching entry. A deletion is not queued at
 * once. It is held in a field and then either paired with a following creation of the same name as
 * one move entry, queued ahead of the next other event, or queued by a 500 ms timer if nothing
 * follows. The watcher handlers and the timer share the held deletion and the queue under one
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using System.Timers;

namespace IxneTra
{
    public class Watch
    {
        /// <summary>
        /// The deletion event held back until the next event or the timer decides whether it was
        /// half of a move; null when nothing is held.
        /// </summary>
        FileSystemEventArgs fileSystemDeleteAction;
        /// <summary>
        /// Whether the held deletion is of a file, set from the deleted name having an extension.
        /// </summary>
        bool isfileSystemDeleteActionFile = false;
        FileSystemWatcher watcher = new FileSystemWatcher();
        /// <summary>
        /// Fires on its own thread once the hold window passes with no other event; it is started
        /// only while a deletion is held.
        /// </summary>
        System.Timers.Timer deleteTimer = new System.Timers.Timer();
        /// <summary>
        /// Guards the queue and the held deletion, which the watcher handlers and the timer reach
        /// from different threads.
        /// </summary>
        private readonly object _lock = new object();

        public Watch()
        {
            string dirPath= Path.Combine(Common.GetWorkingDirectory(),"Norvinix");
            // Each new instance starts the shared queue empty, dropping any entries queued before
            // it.
            Global.ChangesCollections = new List<ChangesCollection>();
            watcher.Path = dirPath;
            watcher.IncludeSubdirectories = true;
            watcher.Filter = "*.*";
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime | NotifyFilters.Security;
            // Add event handlers.
            watcher.Created += new FileSystemEventHandler(WatcherAction);
            watcher.Deleted += new FileSystemEventHandler(WatcherAction);
            watcher.Changed += new FileSystemEventHandler(WatcherAction);
            watcher.Renamed += new RenamedEventHandler(WatcherAction);
            watcher.Error += new ErrorEventHandler(OnError);
            watcher.EnableRaisingEvents = true;
            // A 32768-byte buffer for pending notifications makes an overflow during bursts less
            // likely; an overflow is reported through OnError.
            watcher.InternalBufferSize = 8192*4;
            // Interval in milliseconds: a held deletion with no follow-up event within it is
            // queued as a plain delete.
            deleteTimer.Interval = 500;

            deleteTimer.Elapsed += new ElapsedEventHandler(timer_Tick);

        }
        /// <summary>
        /// Watcher errors, such as a buffer overflow, are only logged; events lost that way are not
        /// replayed.
        /// </summary>
        private void OnError(object sender, ErrorEventArgs e) => VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(e.GetException()));

        /// <summary>
        /// Runs once the hold window passes with no other event, so the held deletion was not part
        /// of a move and is queued as Deleted with the file flag captured when it was held.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The held deletion is cleared even when the path is already queued as deleted, so
                // it is never queued twice; other entries of the path (a watcher may report a
                // change just before the delete) do not hide it.
                if (fileSystemDeleteAction != null)
                {
                    lock (_lock)
                    {
                        if (!(Global.Contains(fileSystemDeleteAction.FullPath, WatcherChangeTypes.Deleted)))
                        {
                            Global.ChangesCollections.Add(new ChangesCollection()
                            {
                                FullName = fileSystemDeleteAction.FullPath,
                                Name = Common.GetLastFolder(fileSystemDeleteAction.Name),
                                Type = fileSystemDeleteAction.ChangeType,
                                isFile = isfileSystemDeleteActionFile,
                                isProcessable = true
                            });

                        }
                        fileSystemDeleteAction = null;
                        isfileSystemDeleteActionFile = false;
                    }
                    // Stopped here because the timer repeats by default; only the next held
                    // deletion starts it again.
                    deleteTimer.Stop();



                }

            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }


        }

        /// <summary>
        /// Handles Created, Deleted and Changed events. Every event that passes the filters first
        /// settles any held deletion, either as the old half of a move or as a plain delete queued
        /// before the current event, so queue order follows event order.
        /// </summary>
        public void WatcherAction(object source, FileSystemEventArgs e)
        {
            // Pausing the timer keeps it from flushing a deletion that this event may still pair
            // with; the finally block restarts it, so each filtered-out event gives the held
            // deletion a fresh 500 ms.
            deleteTimer.Stop();
            try
            {
                // With the setting off, events are dropped and lastSyncedTime is not updated.
                if (Properties.Settings.Default.autometicSync)
                {
                    // The early returns here and in the filters below skip both the queue and the
                    // lastSyncedTime save.
                    if (e.Name.Contains(Common.folderinfo) || e.Name.Contains(Common.desktopini))
                    {
                        return;
                    }

                    // This is read before any filter; for a Deleted event the deletion branch
                    // below takes the file flag from the extension instead.
                    bool isFile = Common.DirectoryIdentify(e.FullPath) == "file";
                    FileInfo file = (new FileInfo(e.FullPath));
                    if (file.Extension.ToLower() == ".tmp")
                    {
                        return;

                    }
                    FileAttributes attributes = file.Attributes;
                    // Equals matches only when Archive is the sole attribute, so an extensionless
                    // item with any other attribute still passes.
                    if (attributes.Equals(FileAttributes.Archive) && string.IsNullOrEmpty(file.Extension))
                    {
                        return;
                    }
                    if (e.ChangeType == WatcherChangeTypes.Created || e.ChangeType == WatcherChangeTypes.Changed)
                    {
                        // OR-ing in Hidden leaves the value unchanged only when the Hidden bit is
                        // already set; deletions skip this check.
                        if ((file.Attributes | FileAttributes.Hidden) == file.Attributes)
                        {
                            return;
                        }
                    }
                    if (e.ChangeType == WatcherChangeTypes.Created)
                    {
                        // A creation with the same last segment as the held deletion is queued as
                        // one move entry of type All with the old full path; for example, deleting
                        // A\report.txt then creating B\report.txt.
                        if (fileSystemDeleteAction != null && (Common.GetLastFolder(e.Name) == Common.GetLastFolder(fileSystemDeleteAction.Name)))
                        {
                            lock (_lock)
                            {
                                if (!(Global.Contains(e.FullPath, fileSystemDeleteAction.FullPath, true)))
                                {
                                    Global.ChangesCollections.Add(new ChangesCollection()
                                    {
                                        FullName = e.FullPath,
                                        RenameOldName = fileSystemDeleteAction.FullPath,
                                        Name = Common.GetLastFolder(e.Name),
                                        Type = WatcherChangeTypes.All,
                                        isFile = isFile,
                                        isMove = true,
                                        isProcessable = true
                                    });
                                }
                                // The move consumes the held deletion whether or not an entry was
                                // added, so the timer never also queues it as deleted.
                                fileSystemDeleteAction = null;
                                isfileSystemDeleteActionFile = false;
                            }

                            // Returning skips the plain Created entry and the lastSyncedTime save;
                            // the finally block finds nothing held and leaves the timer stopped.
                            return;
                        }
                        else if (fileSystemDeleteAction != null)
                        {
                            // A held deletion of a different name is unrelated to this creation,
                            // so it is queued as Deleted first and the creation is handled below.
                            lock (_lock)
                            {
                                if (!(Global.Contains(fileSystemDeleteAction.FullPath, WatcherChangeTypes.Deleted)))
                                {
                                    Global.ChangesCollections.Add(new ChangesCollection()
                                    {
                                        FullName = fileSystemDeleteAction.FullPath,
                                        Name = Common.GetLastFolder(fileSystemDeleteAction.Name),
                                        Type = fileSystemDeleteAction.ChangeType,
                                        isFile = isfileSystemDeleteActionFile,
                                        isProcessable = true
                                    });
                                }
                            }

                            fileSystemDeleteAction = null;
                            isfileSystemDeleteActionFile = false;
                        }


                    }
                    else
                    {
                        // Deleted and Changed events also flush the held deletion; for a new
                        // Deleted event, the earlier one is queued before the new one takes its
                        // place.
                        if (fileSystemDeleteAction != null)
                        {
                            lock (_lock)
                            {
                                if (!(Global.Contains(fileSystemDeleteAction.FullPath, WatcherChangeTypes.Deleted)))
                                {
                                    Global.ChangesCollections.Add(new ChangesCollection()
                                    {
                                        FullName = fileSystemDeleteAction.FullPath,
                                        Name = Common.GetLastFolder(fileSystemDeleteAction.Name),
                                        Type = fileSystemDeleteAction.ChangeType,
                                        isFile = isfileSystemDeleteActionFile,
                                        isProcessable = true
                                    });
                                }
                            }

                            fileSystemDeleteAction = null;
                            isfileSystemDeleteActionFile = false;
                        }
                    }

                    if (e.ChangeType == WatcherChangeTypes.Created)
                    {
                        lock (_lock)
                        {
                            if (!Global.Contains(e.FullPath, e.ChangeType))
                            {
                                // A creation whose last segment, lower-cased, equals
                                // Common.NewFolder is not queued, and the return also skips the
                                // settings save.
                                if (Common.GetLastFolder(e.FullPath).ToLower() == Common.NewFolder)
                                {
                                    return;
                                }
                                Global.ChangesCollections.Add(new ChangesCollection()
                                {
                                    FullName = e.FullPath,
                                    Name = Common.GetLastFolder(e.Name),
                                    Type = e.ChangeType,
                                    isFile = isFile,
                                    isProcessable = true
                                });
                            }
                        }
                    }
                    if (e.ChangeType == WatcherChangeTypes.Deleted)
                    {
                        lock (_lock)
                        {
                            // Replaces the held event; any earlier one was already flushed above.
                            fileSystemDeleteAction = e;
                            // A name with an extension counts as a file, so a folder named with a
                            // dot counts as a file and an extensionless file as a folder.
                            isfileSystemDeleteActionFile = !String.IsNullOrEmpty(file.Extension);
                        }
                        // Opens the 500 ms window in which a creation of the same name turns this
                        // deletion into a move.
                        deleteTimer.Start();
                    }
                    if (e.ChangeType == WatcherChangeTypes.Changed)
                    {
                        lock (_lock)
                        {
                            if (!Global.Contains(e.FullPath, e.ChangeType))
                            {
                                if (isFile)
                                {
                                    Global.ChangesCollections.Add(new ChangesCollection()
                                    {
                                        FullName = e.FullPath,
                                        Name = Common.GetLastFolder(e.Name),
                                        Type = WatcherChangeTypes.Changed,
                                        isFile = isFile,
                                        isMove = false,
                                        isProcessable = true
                                    });
                                }
                                else
                                {
                                    // A changed folder goes right after the pending Created entry
                                    // of its nearest ancestor.
                                    int index = Global.GetIndexToInsert(Common.RemoveLastFolder(e.FullPath));
                                    // For example, with the ancestor's entry at index 2, the
                                    // change is inserted at 3 when the queue holds more than 3
                                    // entries; with exactly 3 it is appended, which lands at the
                                    // same place.
                                    int count = index + 1;

                                    // Without such an entry, or when it is the last one, the change
                                    // goes to the end.
                                    if (index >= 0 && Global.ChangesCollections != null && Global.ChangesCollections.Count > count)
                                    {
                                        Global.ChangesCollections.Insert(count, new ChangesCollection()
                                        {
                                            FullName = e.FullPath,
                                            Name = Common.GetLastFolder(e.Name),
                                            Type = WatcherChangeTypes.Changed,
                                            isFile = isFile,
                                            isMove = false,
                                            isProcessable = true
                                        });
                                    }
                                    else
                                    {
                                        Global.ChangesCollections.Add(new ChangesCollection()
                                        {
                                            FullName = e.FullPath,
                                            Name = Common.GetLastFolder(e.Name),
                                            Type = WatcherChangeTypes.Changed,
                                            isFile = isFile,
                                            isMove = false,
                                            isProcessable = true
                                        });
                                    }
                                }
                            }
                        }
                    }
                    // Every event that reaches here stamps lastSyncedTime and saves the settings,
                    // whether or not it added an entry.
                    IxneTra.Properties.Settings.Default.lastSyncedTime = DateTime.Now;
                    IxneTra.Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
            finally
            {
                // A deletion still held (the event was filtered out) waits for the timer again.
                if (fileSystemDeleteAction != null)
                    deleteTimer.Start();
            }


        }
        
        /// <summary>
        /// Handles Renamed events. It neither reads nor clears the held deletion and leaves the
        /// timer alone, so a rename never pairs with or flushes a pending delete.
        /// </summary>
        public void WatcherAction(object source, RenamedEventArgs e)
        {
            try
            {
                if (Properties.Settings.Default.autometicSync)
                {



                    if (e.Name.Contains(Common.folderinfo) || e.Name.Contains(Common.desktopini))
                    {
                        return;

                    }
                    // Only items identified as files get the Hidden check; folders pass whatever
                    // their attributes.
                    bool isFile = Common.DirectoryIdentify(e.FullPath) == "file";
                    if (isFile)
                    {
                        FileInfo file = (new FileInfo(e.FullPath));
                        if ((file.Attributes | FileAttributes.Hidden) == file.Attributes)
                        {
                            return;
                        }
                    }
                    if (e.ChangeType == WatcherChangeTypes.Renamed)
                    {

                        lock (_lock)
                        {
                            // Some watchers (Mono's) report a move between folders as a rename; it
                            // is queued as the move it is, with the old path.
                            if (Common.RemoveLastFolder(e.OldFullPath) != Common.RemoveLastFolder(e.FullPath))
                            {
                                // Moves keep the full old path in RenameOldName with type All, the
                                // same shape as entries built from a delete-and-create pair.
                                if (!Global.Contains(e.FullPath, e.OldFullPath, true))
                                    Global.ChangesCollections.Add(new ChangesCollection()
                                    {
                                        FullName = e.FullPath,
                                        RenameOldName = e.OldFullPath,
                                        Name = Common.GetLastFolder(e.Name),
                                        Type = WatcherChangeTypes.All,
                                        isFile = isFile,
                                        isMove = true,
                                        isProcessable = true
                                    });
                            }
                            else if (!Global.Contains(e.FullPath, e.ChangeType))
                            {
                                // A rename within one folder stores only the old last segment as
                                // RenameOldName, unlike moves, which keep the full old path.
                                Global.ChangesCollections.Add(new ChangesCollection()
                                {
                                    FullName = e.FullPath,
                                    Name = Common.GetLastFolder(e.Name),
                                    RenameOldName = Common.GetLastFolder(e.OldName),
                                    Type = e.ChangeType,
                                    isFile = isFile,
                                    isProcessable = true
                                });
                            }
                        }
                    }
                    // As in the other handler, the time is stamped only for events that pass the
                    // filters.
                    IxneTra.Properties.Settings.Default.lastSyncedTime = DateTime.Now;
                    IxneTra.Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {

                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));

            }


        }
    }
}
