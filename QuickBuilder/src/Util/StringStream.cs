using System.IO;
using System.Text;

namespace QuickBuilder.Util
{
    /// <summary>
    /// A stream over a string, one byte a character. Carriage returns are dropped, so positions
    /// read from the stream are the LF offsets of the editor documents.
    /// </summary>
    public class StringStream : MemoryStream
    {
        public StringStream(string text) : base(Encoding.GetEncoding(28591).GetBytes(text.Replace("\r", "")))
        {
        }
    }
}
