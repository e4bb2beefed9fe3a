/*
 * Declares an empty class with only a parameterless constructor.
 */
using System.Xml.Serialization;

namespace QuickBuilder.Util
{
    public class XMLSerializedData
    {
        public XMLSerializedData()
        {
        }
    }
}
