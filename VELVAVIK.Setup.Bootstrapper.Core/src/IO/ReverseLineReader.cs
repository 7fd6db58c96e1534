/*
 * Enumerates a stream's lines from last to first. Each enumeration calls the stream factory for a
 * new stream, skips the encoding's preamble if the stream starts with it, and reads fixed-size
 * blocks backward from the end as the caller advances. Each block is scanned one character width
 * at a time for the encoded "\n", and the bytes of the current line are gathered in reverse.
 * Decode puts them back in order, decodes them and strips a trailing "\r". The stream is disposed
 * when the enumerator is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VELVAVIK.Setup.Bootstrapper.Core.IO
{
    /// <summary>
    /// Liest die Zeilen eines Streams von der letzten zur ersten. Jede Aufzählung öffnet einen neuen
    /// Stream und liest ihn blockweise vom Ende her, erst beim Weiterzählen.
    /// Geeignet für Kodierungen, in denen ein Zeilenumbruch nicht Teil eines anderen Zeichens sein
    /// kann (z. B. UTF-8, UTF-16, ANSI).
    /// </summary>
    public class ReverseLineReader : IEnumerable<string>
    {
        private const int BUFFER_SIZE = 4096;

        private readonly Func<Stream> _streamSource;
        private readonly Encoding _encoding;

        public ReverseLineReader(Func<Stream> streamSource, Encoding encoding)
        {
            _streamSource = streamSource;
            _encoding = encoding;
        }

        public IEnumerator<string> GetEnumerator()
        {
            // The stream is opened here, so a reader can be enumerated again, and it stays open
            // only while this enumerator lives.
            using (Stream stream = _streamSource())
            {
                byte[] newLine = _encoding.GetBytes("\n");
                // The width of a newline is taken as the width of every character. For example,
                // UTF-16 gives 2, so a stream of length 11 after a 2-byte preamble starts at
                // position 11 - (9 % 2) = 10.
                int charSize = newLine.Length;
                long start = GetPreambleLength(stream);

                // Ende auf eine ganze Zeichenbreite hinter dem Anfang ausrichten
                long position = stream.Length - ((stream.Length - start) % charSize);
                // The block size is rounded down to a multiple of charSize, so every block read
                // back to back from an aligned position starts on a character boundary.
                byte[] buffer = new byte[BUFFER_SIZE - (BUFFER_SIZE % charSize)];
                List<byte> lineBytes = new List<byte>(); // Bytes der aktuellen Zeile, rückwärts
                // This stays true until the first newline from the end. With it, "a\nb\n" yields
                // "b", "a" with no empty line, while "a\n\n" yields "", "a".
                bool isLastLine = true;

                while (position > start)
                {
                    int count = (int)Math.Min(buffer.Length, position - start);
                    position -= count;
                    stream.Seek(position, SeekOrigin.Begin);
                    ReadExactly(stream, buffer, count);

                    // Bytes within a character are added last to first, so lineBytes holds the
                    // whole line reversed byte by byte.
                    for (int i = count - charSize; i >= 0; i -= charSize)
                    {
                        if (IsNewLine(buffer, i, newLine))
                        {
                            // Ein Zeilenumbruch am Dateiende beendet die letzte Zeile und beginnt keine neue.
                            if (!isLastLine || lineBytes.Count > 0)
                            {
                                yield return Decode(lineBytes);
                            }

                            isLastLine = false;
                            lineBytes.Clear();
                        }
                        else
                        {
                            for (int j = charSize - 1; j >= 0; j--)
                            {
                                lineBytes.Add(buffer[i + j]);
                            }
                        }
                    }
                }

                // Die erste Zeile der Datei (auch leer, wenn die Datei mit einem Zeilenumbruch beginnt)
                if (lineBytes.Count > 0 || !isLastLine)
                {
                    yield return Decode(lineBytes);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A stream that is shorter than the preamble or does not match it byte for byte is read
        /// from offset 0.
        /// </summary>
        private long GetPreambleLength(Stream stream)
        {
            byte[] preamble = _encoding.GetPreamble();
            if (preamble.Length == 0 || stream.Length < preamble.Length)
            {
                return 0;
            }

            byte[] head = new byte[preamble.Length];
            stream.Seek(0, SeekOrigin.Begin);
            ReadExactly(stream, head, head.Length);

            for (int i = 0; i < preamble.Length; i++)
            {
                if (head[i] != preamble[i])
                {
                    return 0;
                }
            }

            return preamble.Length;
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until count bytes are read.
        /// If the stream ends first, it throws EndOfStreamException.
        /// </summary>
        private static void ReadExactly(Stream stream, byte[] buffer, int count)
        {
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }

                offset += read;
            }
        }

        private static bool IsNewLine(byte[] buffer, int index, byte[] newLine)
        {
            for (int i = 0; i < newLine.Length; i++)
            {
                if (buffer[index + i] != newLine[i])
                {
                    return false;
                }
            }

            return true;
        }

        private string Decode(List<byte> reversedBytes)
        {
            byte[] bytes = reversedBytes.ToArray();
            Array.Reverse(bytes);
            string line = _encoding.GetString(bytes);
            // Only one trailing "\r" is removed, so CRLF lines come out the same as LF lines.
            return line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
        }
    }
}
