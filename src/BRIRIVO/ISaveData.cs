/*
 * The contract for data that is saved to and loaded from a stream under a file name.
 */
using System.IO;

namespace BRIRIVO
{
    public interface ISaveData
    {
        string FileName { get; }
        void Save(Stream stream);
        void Load(Stream stream);
    }
}
