using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Xml
{
	//http://www.w3.org/TR/2008/REC-xml-names11-20060816/ Status: DTD support removed
	//http://www.w3.org/TR/2008/REC-xml-20081126/ Status: Removed automatic <?xml... creation
	/// <summary>
	/// XmlDocument.
	/// </summary>
	internal class XmlDocument
	{
		/// <summary>
		/// The root.
		/// </summary>
		private XmlNode root;

		/// <summary>
		/// The css.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> css;

		/// <summary>
		/// In style.
		/// </summary>
		private bool inStyle;

		/// <summary>
		/// Name cache.
		/// </summary>
		private XmlNameCache nameCache;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal XmlDocument()
		{	
		}

		/// <summary>
		/// Gets or sets the root.
		/// </summary>
		/// <value>The root.</value>
		internal XmlNode Root
		{
			get
			{
				return this.root;
			}

			set
			{
				this.root = value;
			}
		}

		/// <summary>
		/// Gets or sets the css.
		/// </summary>
		/// <value>The css.</value>
		internal Dictionary<string, Dictionary<string, string>> Css
		{
			get
			{
				return this.css;
			}

			set
			{
				this.css = value;
			}
		}

		/// <summary>
		/// Saves the document to the stream.
		/// </summary>
		/// <param name="stream">Stream.</param>
		internal void Save(Stream stream)
		{
			PdfTokenWriter.WriteAscii(stream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");

			System.Xml.XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = System.Text.Encoding.UTF8;
			settings.OmitXmlDeclaration = true;

			XmlWriter xtw = System.Xml.XmlWriter.Create(stream, settings);
			this.root.Save(xtw);

			//note: do not close, only flush
			xtw.Flush();
		}

		/// <summary>
		/// Loads the document from the specified stream.
		/// </summary>
		/// <param name="stream">Stream.</param>
		internal void Load(Stream stream)
		{
			//xml is highly repetitive (<element attribute="value" ...) with a few distinct tokens - keys, constant values
			//hold a cache of unique keys and values instead of creating thousands of .NET string instances of the same value
			nameCache = new XmlNameCache();

			Stack<XmlNode> parentNodeStack = new Stack<XmlNode>();

			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.DtdProcessing = DtdProcessing.Ignore;
			XmlReader xmlReader = System.Xml.XmlReader.Create(stream, readerSettings);

			//find root node
			//NOTE: Ignore all XmlDeclaration and XmlDocumentType nodes
			//NOTE: must ignore whitespaces before document root, otherwise below while loop
			//      will fail because the root with parentNode == null will not be added, thus causing null reference
			this.LoadRootNode(xmlReader);
			parentNodeStack.Push(this.root);

			//assume that parentNode is not null
			XmlNode parentNode = null;
			while (xmlReader.Read())
			{
				parentNode = parentNodeStack.Peek();

				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
				{
					XmlName name = nameCache.GetName(xmlReader.Name);

					if (name.Value == "style" && !xmlReader.IsEmptyElement)
					{
						this.inStyle = true;
					}
					else
					{
						XmlNode element = new XmlNode(name);
						element.Document = this;
						element.ParentNode = parentNode;
						element.ChildNodes = new List<XmlNode>();

						if (xmlReader.HasAttributes)
						{
							this.LoadNodeAttributes(xmlReader, element);
						}

						element.UpdateNamespace();

						parentNode.ChildNodes.Add(element);

						if (!xmlReader.IsEmptyElement)
						{
							parentNodeStack.Push(element);
						}
					}
				}
				else if (xmlReader.NodeType == System.Xml.XmlNodeType.Text)
				{
					XmlNode textNode = new XmlNode(nameCache.GetName("text"));
					textNode.Type = XmlNodeType.Text;
					textNode.Document = this;
					textNode.ParentNode = parentNode;
					textNode.Content = xmlReader.Value.Trim();
					parentNode.ChildNodes.Add(textNode);
				}
				else if (xmlReader.NodeType == System.Xml.XmlNodeType.EndElement)
				{
					if (xmlReader.Name == "style")
					{
						this.inStyle = false;
					}
					else
					{
						parentNodeStack.Pop();

						if (parentNodeStack.Count == 0)
						{
							break;
						}
					}
				}
				else if (xmlReader.NodeType == System.Xml.XmlNodeType.CDATA && this.inStyle)
				{
					if (this.css == null)
					{
						this.css = new Dictionary<string, Dictionary<string, string>>();
					}

					string value = xmlReader.Value;
					string[] selectors = value.Split('{', '}');

					for (int i = 0; i < selectors.Length - 1; i += 2)
					{
						Dictionary<string, string> properties = new Dictionary<string, string>();
						string[] propertiesStrings = selectors[i + 1].Split(new char[] { ';' });
						string propertyName = "";

						//load all style properties in dictionary
						for (int j = 0; j < propertiesStrings.Length; j++)
						{
							string propertiesString = propertiesStrings[j];
							string[] propertyNameValue = propertiesString.Split(new char[] { ':' }, 2);
							propertyName = propertyNameValue[0].Trim();

							if (propertyName != "" && propertyNameValue.Length > 1)
							{
								properties[propertyName] = propertyNameValue[1].Trim();
							}
						}

						this.css[selectors[i].Trim()] = properties;
					}
				}
			}

			//clears name cache object
			this.nameCache.Clear();
			this.nameCache = null;
		}

		/// <summary>
		/// Loads the root node.
		/// </summary>
		/// <param name="xmlReader">Xml reader.</param>
		private void LoadRootNode(XmlReader xmlReader)
		{
			System.Xml.XmlNodeType movedToContent = System.Xml.XmlNodeType.None;

			try
			{
				movedToContent = xmlReader.MoveToContent();
			}
			finally
			{
				while (movedToContent != System.Xml.XmlNodeType.Element)
				{
					if(!xmlReader.Read())
					{
						break;
					}

					movedToContent = xmlReader.NodeType;
				}

				XmlName name = nameCache.GetName(xmlReader.Name);
				this.root = new XmlNode(name);
				this.root.ChildNodes = new List<XmlNode>();

				if (xmlReader.HasAttributes)
				{
					this.LoadNodeAttributes(xmlReader, this.root);
				}
			}

			this.root.UpdateNamespace();
			this.root.Document = this;
		}

		/// <summary>
		/// Loads the node attributes.
		/// </summary>
		/// <param name="xmlReader">Xml reader.</param>
		/// <param name="node">Node.</param>
		private void LoadNodeAttributes(XmlReader xmlReader, XmlNode node)
		{
			node.Attributes = new Dictionary<XmlName, string>();

			while (xmlReader.MoveToNextAttribute())
			{
				XmlName name = nameCache.GetName(xmlReader.Name);
				node.Attributes[name] = xmlReader.Value;
			}

			xmlReader.MoveToElement();
		}
	}
}
