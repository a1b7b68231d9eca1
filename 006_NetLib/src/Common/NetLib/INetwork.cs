namespace NetLib
{
    /// <summary>
    /// A network that holds the stream and datagram connections of a program.
    /// </summary>
    public interface INetwork
    {
    }
}
