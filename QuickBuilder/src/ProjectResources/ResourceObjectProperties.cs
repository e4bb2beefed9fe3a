/*
 * Holds one resource property's name, description, value type and a default value, plus a hidden
 * flag and a type-converter name; marked serializable so it can be stored with its resource.
 */
using System;

namespace QuickBuilder.ProjectResources
{
    [Serializable]
    public class ResourceObjectProperties
    {
        public String name;
        public String descr;
        public Type type;
        public Object dvalue;
        public bool hidden;
        /// <summary>
        /// Neither constructor sets typeConverter, so it stays null until assigned directly.
        /// </summary>
        public String typeConverter;

        public ResourceObjectProperties(String name, String descr, Type  type, Object dvalue)
        {
            this.name = name;
            this.descr = descr;
            this.type = type;
            this.dvalue = dvalue;
        }
        public ResourceObjectProperties(String name, String descr, Type type, Object dvalue, bool hidden)
        {
            this.name = name;
            this.descr = descr;
            this.type = type;
            this.dvalue = dvalue;
            this.hidden = hidden;
        }
    }
}
