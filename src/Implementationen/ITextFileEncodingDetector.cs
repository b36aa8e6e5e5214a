/*
 * Declares MultibyteRank values zero to four and a contract that returns an Encoding for a named
 * file.
 */
using System.Text;

namespace Implementationen
{
    public enum MultibyteRank
    {
        None = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
    }

    public interface ITextFileEncodingDetector
    {
        Encoding GetTextEncoding(string dateiName);
    }
}
