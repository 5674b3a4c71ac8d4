// Stands in for XNA 3.1's PacketWriter, PacketReader and SendDataOptions (Microsoft.Xna.Framework.Net).
// Not Microsoft's code. They write and read as BinaryWriter and BinaryReader do.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        // The bytes written so far, leaving the writer empty for the next packet.
        internal byte[] Take()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }

        // Holds one received packet, read from its start.
        internal void Fill(byte[] packet)
        {
            BaseStream.SetLength(0);
            BaseStream.Write(packet, 0, packet.Length);
            BaseStream.Position = 0;
        }
    }

    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
    }
}
