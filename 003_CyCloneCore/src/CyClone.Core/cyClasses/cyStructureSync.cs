using CoreLib.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CyClone.Core
{
    public class cyStructureSync : cySyncBase
    {
        private long total;
        private cyStructure sourceStructure;

        public cyStructureSync()
            : base()
        {
        }

        public long Total
        {
            get { return total; }
            protected set { SetProperty(ref total, value); }
        }

        public cyStructure SourceStructure
        {
            get { return sourceStructure; }
            protected set { SetProperty(ref sourceStructure, value); }
        }

        public void Sync(cyStructure source, IcyDirectoryInfo destination, bool substractSource, IAbortHandle abortHandle)
        {
            if (destination is null)
                throw new ArgumentNullException(nameof(destination), "Destination may not be null");
            if (abortHandle is null)
                throw new ArgumentNullException(nameof(abortHandle), "Abort Handle may not be null");

            this.SourceStructure = source ?? throw new ArgumentNullException(nameof(source), "Source Structure may not be null");
            this.Total = source.TotalSize;

            // create destination
            if (!destination.Exists)
                destination.Create();

            //sync source
            foreach (var entry in source.GetDirectories())
            {
                if (abortHandle != null && abortHandle.IsAborted)
                    return;

                CurrentFile = entry;

                if (!entry.Exists)
                    throw new DirectoryNotFoundException(entry.FullName);

                var newFolder = destination.GetChildDirectoryInfo(entry.RelativePath);

                if (!newFolder.Exists)
                    newFolder.Create();

                cyFile.CopyAttributes(entry, newFolder);
                if (substractSource)
                    source.Remove(entry);
            }
            foreach (var entry in source.GetFiles())
            {
                if (abortHandle != null && abortHandle.IsAborted)
                    return;

                CurrentFile = entry;

                if (!entry.Exists)
                    throw new FileNotFoundException(entry.FullName);

                var dest = destination.GetChildFileInfo(entry.RelativePath);

                var offsets = default(long[]);


                var hashSize = source.HashSize;
                var id = entry.Id;
                if (source.IsHashTablePresent(id))
                {
                    offsets = source.HashTable[id].Keys.ToArray();
                }

                for (var tries = this.RetryCount > 0 ? this.RetryCount - 1 : 0; tries >= 0; tries--)
                {
                    bool success = false;
                    try
                    {
                        SyncFile(entry, dest, offsets, hashSize, abortHandle);
                        success = true;
                    }
                    catch (FileSyncException fex)
                    {
                        if (tries <= 0)
                            RaiseOrThrow(fex);
                    }
                    catch (Exception ex)
                    {
                        RaiseOrThrow(ex);
                    }
                    if ((abortHandle.IsAborted || (tries <= 0 && !success)) && DeleteIncompleteFiles)
                    {
                        // Cleanup
                        try
                        {
                            dest.GetFileInfo();
                            if (dest.Exists)
                                dest.Delete();
                        }
                        catch (Exception ex)
                        {
                            this.RaiseOrThrow(new FileSyncException("Could not delete incomplete file", FileSyncOperation.DeleteOnError, entry, destination, ex));
                        }
                    }
                    if (success || tries <= 0 || AbortHandle.AbortWait(RetryWait, 500, abortHandle))
                        break;
                }
                if (substractSource)
                    source.Remove(entry);
            }
        }
    }
}
