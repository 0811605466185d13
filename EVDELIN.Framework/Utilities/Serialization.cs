using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NHibernate.Proxy ;

namespace EVDELIN.Framework.Utilities
{
	/// <summary>
	/// XML round-tripping with XmlSerializer; every failure is rethrown as a plain Exception that
	/// keeps the original as its inner exception.
	/// </summary>
	public static class Serialization
	{
		/// <summary>
		/// Builds an XML string from an object using XmlSerializer
		/// </summary>
		/// <param name="obj">Object to be serialized to XML</param>
		/// <param name="type">The type of the object to serialize</param>
		/// <returns>String containing xml of serialized object</returns>  
		/// <exception cref="Exception">A serialization exception has occurred. Please refer to inner exception for details.</exception>
		public static string SerializeToXML(object obj, Type type)
		{
			try
			{
				UTF8Encoding encoding = new UTF8Encoding();
				MemoryStream mStream = new MemoryStream();
				// The writer takes the encoding without a byte order mark, which Trim would not remove.
				XmlTextWriter writer = new XmlTextWriter(mStream, encoding);
				// The serializer type may differ from the type passed in when obj is an NHibernate
				// proxy.
				XmlSerializer serializer = GetSerializer(obj, type);
				serializer.Serialize(writer, obj);
				mStream = (MemoryStream)writer.BaseStream;
				// Trim removes the surrounding whitespace from the decoded text before it is
				// returned.
				return encoding.GetString(mStream.ToArray()).Trim();
			}
			catch (Exception ex)
			{
				throw new Exception("SerializeToXML Exception: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Builds an object from an XML string using XmlSerializer
		/// </summary>
		/// <param name="xml">XML string to be deserialized to an object</param>
		/// <param name="type">The type of the object to deserialize into</param>
		/// <returns>An object with type</returns>
		public static object DeserializeFromXML(string xml, Type type)
		{
			try
			{
				XmlTextReader reader = new XmlTextReader(new StringReader(xml));
				// With no resolver set, the reader does not fetch external DTDs or entities named
				// in the input.
				reader.XmlResolver = null;
				XmlSerializer serializer = new XmlSerializer(type);
				return serializer.Deserialize(reader);
			}
			catch (Exception ex)
			{
				throw new Exception("DeserializeFromXML Exception: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// For a lazy proxy the serializer is built for the mapped persistent class rather than the
		/// proxy's runtime type, which XmlSerializer would not know.
		/// </summary>
		private static XmlSerializer GetSerializer(object obj, Type type)
		{
            if (obj is INHibernateProxy)
		    {
                ILazyInitializer initializer = ((INHibernateProxy)obj).HibernateLazyInitializer;
		        return new XmlSerializer(initializer.PersistentClass);
		    }

		    return new XmlSerializer(type);
		}

	}
}
