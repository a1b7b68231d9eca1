namespace CyClone
{
    /// <summary>
    /// Checksum used for the blocks of a hash table.
    /// </summary>
    public enum HashType
    {
        Adler32,
        Crc32,
        MD5,
    }
}
