using System;
using System.IO;

namespace CyClone.Core
{
    public class FileInfoUnion<T> where T : Stream
    {
        #region Constructors

        public FileInfoUnion(IcyFileInfo fileInfo, T fileStream)
        {
            this.FileInfo = fileInfo ?? throw new ArgumentNullException(nameof(fileInfo));
            this.Stream = fileStream ?? throw new ArgumentNullException(nameof(fileStream));
        }

        #endregion
        #region Fields



        #endregion

        #region Properties


        public IcyFileInfo FileInfo { get; protected set; }

        public T Stream { get; protected set; }


        #endregion
    }
}
