/*
 * Picks an Encoding for a text file. A file name containing "_UTF8" in any letter case yields
 * UTF-8 without reading the file. Otherwise the whole file is read and checked in turn for a byte
 * order mark, for a leading '<' with or without a zero byte, and for being entirely well-formed
 * UTF-8. If none of these apply, it falls back to Encoding.Default.
 */
using System;
using System.IO;
using System.Text;

namespace Implementationen
{
    public class TextFileEncodingDetector : ITextFileEncodingDetector
    {
        /// Determines a text file's encoding by analyzing its byte order mark (BOM).
        /// Returns null if no file name is given.
        public Encoding GetTextEncoding(string dateiName)
        {
            if (string.IsNullOrEmpty(dateiName))
                return null;

            // This test comes before any file access, so no I/O happens for such names.
            if (dateiName.ToUpper().Contains("_UTF8"))
                return Encoding.UTF8;

            // The whole file is loaded into memory. An empty file passes the UTF-8 scan with zero
            // bytes left and yields UTF-8.
            var bytes = File.ReadAllBytes(dateiName);

            return _GetTextEncoding(bytes);
        }

        private Encoding _GetTextEncoding(byte[] bytes, int offset = 0, int? length = null)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            // Callers here pass offset 0 and no length, so the whole buffer is examined.
            length = length ?? bytes.Length;

            if (offset < 0 || offset > bytes.Length)
            {
                throw new ArgumentOutOfRangeException("offset", "Offset is out of range.");
            }

            if (length < 0 || length > bytes.Length)
            {
                throw new ArgumentOutOfRangeException("length", "Length is out of range.");
            }

            if (offset + length > bytes.Length)
            {
                throw new ArgumentOutOfRangeException("offset", "The specified range is outside of the specified buffer.");
            }

            // Analyze BOM
            if (length >= 4)
            {
                var a = bytes[offset];
                var b = bytes[offset + 1];
                var c = bytes[offset + 2];
                var d = bytes[offset + 3];

                // Bytes 2B 2F 76 followed by 38, 39, 2B or 2F form the UTF-7 byte order mark.
                if (a == 0x2b && b == 0x2f && c == 0x76 && (d == 0x38 || d == 0x39 || d == 0x2b || d == 0x2f))
                {
                    return Encoding.UTF7;
                }
                
                // FF FE 00 00 is UTF-32 little endian; the UTF-16 little-endian check below sees
                // the same first two bytes, so this order matters.
                if (a == 0xff && b == 0xfe && c == 0 && d == 0)
                {
                    return Encoding.UTF32;
                }

                // Byte order 00 00 FE FF makes detection fail with an exception instead of a
                // fallback.
                if (c == 0xfe && d == 0xff && b == 0 && a == 0)
                {
                    throw new NotSupportedException("The byte order mark specifies UTF-32 in big endian order, which is not supported by .NET.");
                }
            }

            // The UTF-16 marks test only two bytes but sit inside this three-byte guard. A
            // two-byte file holding just FF FE therefore misses them, fails the UTF-8 scan and
            // yields Encoding.Default.
            if (length >= 3)
            {
                var a = bytes[offset];
                var b = bytes[offset + 1];
                var c = bytes[offset + 2];

                if (a == 0xff && b == 0xfe)
                {
                    return Encoding.Unicode; // UTF16LE
                }

                if (a == 0xfe && b == 0xff)
                {
                    return Encoding.BigEndianUnicode; // UTF16BE
                }

                if (a == 0xef && b == 0xbb && c == 0xbf)
                {
                    return Encoding.UTF8;
                }
            }


            // Without a mark, '<' followed by a zero byte means UTF-16 little endian, '<' followed
            // by anything else means UTF-8, and a zero byte followed by '<' means UTF-16 big
            // endian. For example, 3C 00 3F 00 gives Encoding.Unicode.
            if (length > 1)
            {
                if (bytes[offset] == '<')
                {
                    if (bytes[offset + 1] == '\0')
                    {
                        return Encoding.Unicode;
                    }

                    return Encoding.UTF8;
                }
                
                if (bytes[offset] == '\0' && bytes[offset + 1] == '<')
                {
                    return Encoding.BigEndianUnicode;
                }
            }


            if (_IsUtf8(bytes, offset, length))
                return Encoding.UTF8;


            return Encoding.Default;
        }



        /// <summary>
        /// Walks the range sequence by sequence. Each step asks for the rank of the sequence at
        /// offset, within a window of at most four bytes, and advances by that many bytes. A single
        /// invalid start makes the whole buffer non-UTF-8. For example, C3 A4 41 gives Two and then
        /// One, so the result is true.
        /// </summary>
        private bool _IsUtf8(byte[] bytes, int offset = 0, int? length = null)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            length = length ?? bytes.Length - offset;

            if (offset < 0 || offset > bytes.Length)
                throw new ArgumentOutOfRangeException("offset", "Offset is out of range.");

            if (length < 0)
                throw new ArgumentOutOfRangeException("length");

            if (offset + length > bytes.Length)
                throw new ArgumentOutOfRangeException("offset", "The specified range is outside of the specified buffer.");

            while (length.Value > 0)
            {
                var rank = (int)_GetUtf8MultibyteRank(bytes, offset, Math.Min(4, length.Value));

                if (rank == (int)MultibyteRank.None)
                    return false;

                offset += rank;
                length -= rank;
            }

            return true;
        }

        /// <summary>
        /// Tries only the form the lead byte announces. If the following bytes are not all
        /// continuation bytes, or too few remain, it falls to the single-byte test, which any byte
        /// of 0x80 or above fails, giving None.
        /// </summary>
        private MultibyteRank _GetUtf8MultibyteRank(byte[] bytes, int offset = 0, int length = 4)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            if (offset < 0 || offset > bytes.Length)
                throw new ArgumentOutOfRangeException("offset", "Offset is out of range.");
            if (length < 0 || length > 4)
                throw new ArgumentOutOfRangeException("length", "Only values 1-4 are valid.");
            if (offset + length > bytes.Length)
                throw new ArgumentOutOfRangeException("offset", "The specified range is outside of the specified buffer.");

            if (length > 3 && _IsLead4(bytes[offset]))
            {
                if (_IsExtendedByte(bytes[offset + 1]) &&
                    _IsExtendedByte(bytes[offset + 2]) &&
                    _IsExtendedByte(bytes[offset + 3]))
                {
                    return MultibyteRank.Four;
                }
            }
            else if (length > 2 && _IsLead3(bytes[offset]))
            {
                if (_IsExtendedByte(bytes[offset + 1]) && _IsExtendedByte(bytes[offset + 2]))
                {
                    return MultibyteRank.Three;
                }
            }
            else if (length > 1 && _IsLead2(bytes[offset]) && _IsExtendedByte(bytes[offset + 1]))
            {
                return MultibyteRank.Two;
            }

            if (bytes[offset] < 0x80)
            {
                return MultibyteRank.One;
            }

            return MultibyteRank.None;
        }

        /// <summary>
        /// Lead bytes F0–F7 start four-byte sequences, E0–EF three-byte and C0–DF two-byte ones,
        /// while continuation bytes are 80–BF. Only these bit patterns are checked, not the
        /// resulting code point values.
        /// </summary>
        private static bool _IsLead4(byte b)
        {
            return b >= 0xf0 && b < 0xf8;
        }

        private static bool _IsLead3(byte b)
        {
            return b >= 0xe0 && b < 0xf0;
        }

        private static bool _IsLead2(byte b)
        {
            return b >= 0xc0 && b < 0xe0;
        }

        private static bool _IsExtendedByte(byte b)
        {
            return b >= 0x80 && b < 0xc0;
        }
    }
}
