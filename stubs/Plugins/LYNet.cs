// Stand-in for the game's LYNet network library (its server is not rebuilt): plain named channel
// objects and the received-packet record; no sockets.
namespace LYNet
{
    public static class GameNet
    {
        public static HttpObject StartHttp(string name)
        {
            return new HttpObject(name);
        }

        public static TcpObject StartTcp(string name)
        {
            return new TcpObject(name);
        }
    }

    public class HttpObject
    {
        public HttpObject(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class TcpObject
    {
        public TcpObject(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public struct RecvHead
    {
        /// <summary>Payload length in bytes.</summary>
        public uint len;
    }

    public class RecvData
    {
        public object user;
        public byte[] data;
        public RecvHead head;
    }
}
