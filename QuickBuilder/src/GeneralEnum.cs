using QuickBuilder.ProjectResources;

namespace QuickBuilder
{
    /// <summary>
    /// Older names of the resource storage and data types: a data point is a scalar, binary
    /// data an int.
    /// </summary>
    public static class GeneralEnum
    {
        public static class IOStorageTypeEnum
        {
            public const ResourceObjectNode.oArray DataPoint = ResourceObjectNode.oArray.scalar;
        }

        public static class DataTypeEnum
        {
            public const ResourceObjectNode.oType Binary = ResourceObjectNode.oType.@int;
        }
    }
}
