using System.Globalization;
using System.Xml;

namespace QuareVia
{
	/// <summary>
	/// XML access for the save files. Each Get returns false when the attribute or element is
	/// missing or unreadable, and leaves the out value at its default; the caller decides whether
	/// that rejects the save.
	/// </summary>
	public static class XmlHelper
	{
		public static XmlDocument OpenDocument(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			return doc;
		}

		/// <summary>
		/// Creates a child element, appends it to parent and returns it.
		/// </summary>
		public static XmlElement AppendElement(XmlDocument doc, XmlElement parent, string name)
		{
			XmlElement element = doc.CreateElement(name);
			parent.AppendChild(element);
			return element;
		}

		public static void SetAttribute(XmlDocument doc, XmlElement element, string name, string value)
		{
			XmlAttribute attribute = doc.CreateAttribute(name);
			attribute.Value = value;
			element.Attributes.Append(attribute);
		}

		public static bool GetAttributeString(XmlElement element, string name, out string value)
		{
			XmlAttribute attribute = element.Attributes[name];
			value = attribute != null ? attribute.Value : null;
			return attribute != null;
		}

		public static bool GetAttributeInt(XmlElement element, string name, out int value)
		{
			string text;
			value = 0;
			return GetAttributeString(element, name, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}

		public static bool GetAttributeBoolean(XmlElement element, string name, out bool value)
		{
			string text;
			value = false;
			return GetAttributeString(element, name, out text) && bool.TryParse(text, out value);
		}

		/// <summary>
		/// Finds the first child element of parent with the given name.
		/// </summary>
		public static bool GetElement(XmlElement parent, string name, out XmlElement element)
		{
			element = parent[name];
			return element != null;
		}
	}
}
