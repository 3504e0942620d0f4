using System;
using System.IO;
using System.IO.Compression;

namespace BRIRIVO
{
    /// <summary>
    /// Thin wrappers over DeflateStream. The output has no length header, so callers must keep the
    /// uncompressed size themselves and pass it to DeCompress.
    /// </summary>
    public class Compression
    {
        /// <summary>
        /// This will compress the provided data,
        /// and return it as a compressed version
        /// </summary>
        /// <param name="data">data to be compressed</param>
        /// <returns></returns>
        public static Byte[] Compress(Byte[] data)
        {
            MemoryStream oMS = new MemoryStream();
            // leaveOpen is true, so closing the DeflateStream flushes its final block without
            // disposing oMS, which is read below.
            DeflateStream oDS = new DeflateStream(oMS, CompressionMode.Compress, true);
            oDS.Write(data, 0, data.Length);
            // Must come before oMS.Length is read; until the close, the last compressed bytes may
            // still be held inside the DeflateStream.
            oDS.Close();

            Byte[] oOutData = new byte[oMS.Length];

            oMS.Position = 0;
            oMS.Read(oOutData, 0, oOutData.Length);

            return oOutData;
        }

        /// <summary>
        /// This will expand the provided data
        /// to the provided originalSize.
        /// </summary>
        /// <param name="data">data to be expanded</param>
        /// <param name="originalSize">the expanded size of the provided data</param>
        /// <returns></returns>
        public static Byte[] DeCompress(Byte[] data, int originalSize)
        {
            MemoryStream oMS = new MemoryStream(data);
            DeflateStream oDS = new DeflateStream(oMS, CompressionMode.Decompress);

            // The result always has exactly originalSize bytes. Extra expanded data beyond that is
            // never read, and a shorter stream leaves the tail as zeros.
            Byte[] oOutData = new byte[originalSize];

            oMS.Position = 0;
            ReadAllBytesFromStream(oDS, oOutData);
            oDS.Close();

            return oOutData;
        }

        /// <summary>
        /// This will read the specified stream and
        /// put the contents into the provided buffer
        /// 
        /// The return value is the total bytes read
        /// </summary>
        public static Int32 ReadAllBytesFromStream(Stream stream, Byte[] buffer)
        {
            int iOffset = 0;
            int iRead;
            // Read may return fewer bytes than requested, so this loops until it returns 0. Once
            // the buffer is full the count asked for is 0, which also ends the loop.
            while ((iRead = stream.Read(buffer, iOffset, buffer.Length - iOffset)) > 0)
            {
                iOffset += iRead;
            }
            return iOffset;
        }
    }
}
