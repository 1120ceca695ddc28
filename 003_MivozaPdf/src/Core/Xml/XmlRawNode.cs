namespace Mivoza.Pdf.Core.Xml
{
	/// <summary>
	/// XmlRawNode.
	/// </summary>
	internal class XmlRawNode : XmlNode
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="content">Content.</param>
		internal XmlRawNode(string content) : base(new XmlName("raw"))
		{
			this.Content = content;
		}

		/// <summary>
		/// Save raw node content.
		/// </summary>
		/// <param name="xtw">Xtw.</param>
		internal override void Save(System.Xml.XmlWriter xtw)
		{
			xtw.WriteRaw(this.Content);
		}
	}
}
