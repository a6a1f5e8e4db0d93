/*
 * Converts objects to and from XML with XmlSerializer, either as an in-memory XElement or as a
 * file. Each public method gets its serializer from GetXmlSerializer. That method keeps one
 * serializer per combination of type, root name and extra types in a shared, locked dictionary.
 * Repeated calls with the same arguments therefore reuse a serializer instead of building a new
 * one.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace CmnGeneral
{
    public static class XmlExtensions
    {
        #region Public Methods

        public static XElement ToXElement<T>(this T obj, string rootName = null, params Type[] extraTypes)
        {
            XDocument doc = new XDocument();
            XmlSerializer ser = GetXmlSerializer(typeof(T), rootName, extraTypes);
            using (var xw = doc.CreateWriter())
            {
                ser.Serialize(xw, obj);
            }
            return doc.Root;
        }

        public static T ToObject<T>(this XElement xElement, string rootName = null, params Type[] extraTypes)
        {
            // With no root name, the element's own name is used, so an element named differently
            // from the type's default root still deserializes.
            if (rootName == null)
                rootName = xElement.Name.ToString();
            T result;
            XmlSerializer ser = GetXmlSerializer(typeof(T), rootName, extraTypes);
            using (var xr = xElement.CreateReader())
            {
                result = (T)ser.Deserialize(xr);
            }
            return result;
        }

        public static void SaveAsXml<T>(this T obj, string filePath, string rootName = null, params Type[] extraTypes)
        {
            XmlSerializer ser = GetXmlSerializer(typeof(T), rootName, extraTypes);
            using (var stm = File.Create(filePath))
            {
                ser.Serialize(stm, obj);
            }
        }

        public static T LoadFromXml<T>(string filePath, string rootName = null, params Type[] extraTypes)
        {
            // With no root name, the default element name that XmlReflectionImporter derives for T
            // is used, giving the serializer an explicit root.
            if (rootName == null)
                rootName = new XmlReflectionImporter().ImportTypeMapping(typeof(T)).ElementName;
            T result;
            XmlSerializer ser = GetXmlSerializer(typeof(T), rootName, extraTypes);
            using (var stm = File.OpenRead(filePath))
            {
                result = (T)ser.Deserialize(stm);
            }
            return result;
        }

        #endregion

        #region Private Methods

        static XmlSerializer GetXmlSerializer(Type objectType, string rootName = null, params Type[] extraTypes)
        {
            XmlSerializer ser;
            SerializerParams param;
            param.ObjectType = objectType;
            param.Name = rootName;
            param.ExtraTypes = extraTypes;
            // The cache is static and shared by all callers, so lookup and insertion are done
            // under one lock.
            lock (m_SerializerCache)
            {
                if (!m_SerializerCache.TryGetValue(param, out ser))
                {
                    // A null name passes no XmlRootAttribute, so the type's own root mapping
                    // applies.
                    ser =  new XmlSerializer(param.ObjectType, null, extraTypes, param.Name == null ? null : new XmlRootAttribute(param.Name), null);
                    m_SerializerCache[param] = ser;
                }
            }
            return ser;
        }

        #endregion

        #region Implementation

        static Dictionary<SerializerParams, XmlSerializer> m_SerializerCache = new Dictionary<SerializerParams, XmlSerializer>();

        struct SerializerParams
        {
            public Type ObjectType;
            public string Name;
            public Type[] ExtraTypes;

            /// <summary>
            /// Names match when both are null or both are equal. Extra types are compared element
            /// by element, with a null array treated as empty.
            /// </summary>
            public override bool Equals(object obj)
            {
                SerializerParams rhs = (SerializerParams)obj;
                return ObjectType.Equals(rhs.ObjectType) && ((Name == null && rhs.Name == null) || (Name != null && rhs.Name != null && Name.Equals(rhs.Name)))
                    && (ExtraTypes ?? Type.EmptyTypes).SequenceEqual(rhs.ExtraTypes ?? Type.EmptyTypes);
            }

            public override int GetHashCode()
            {
                // ExtraTypes is left out of the hash. Keys that differ only in extra types share a
                // hash and are told apart by Equals.
                return ObjectType.GetHashCode() + (Name == null ? 0 : Name.GetHashCode());
            }
        }

        #endregion
    }

}
