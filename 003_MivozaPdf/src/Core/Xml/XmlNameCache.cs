using System.Collections.Generic;

namespace Mivoza.Pdf.Core.Xml
{
	/// <summary>
	/// XmlNameCache.
	/// </summary>
	internal class XmlNameCache
	{
		/// <summary>
		/// The cache.
		/// </summary>
		private Dictionary<string, XmlName> cache;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal XmlNameCache()
		{
			this.cache = new Dictionary<string, XmlName>();
		}
		
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns>The name.</returns>
		/// <param name="name">Name.</param>
		internal XmlName GetName(string name)
		{
			XmlName result = null;

			if (this.cache.ContainsKey(name))
			{
				result = this.cache[name];
			}
			else
			{
				result = new XmlName(name);
				this.cache[name] = result;
			}

			return result;
		}
		
		/// <summary>
		/// Clear cache dictionary.
		/// </summary>
		internal void Clear()
		{
			this.cache.Clear();
		}
	}
}
