namespace Mivoza.Pdf.Core.Xml
{
	/// <summary>
	/// XmlName.
	/// </summary>
	internal class XmlName
	{
		/// <summary>
		/// The value.
		/// </summary>
		private string value;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">Value.</param>
		internal XmlName(string value)
		{
			this.Value = value;
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		internal string Value
		{
			get
			{
				return this.value;
			}

			set
			{
				if (string.IsNullOrEmpty(value)) 
				{
					throw new System.ArgumentNullException("Value");
				}

				this.value = value;
			}
		}

		/// <summary>
		/// Gets the prefix.
		/// </summary>
		/// <value>The prefix.</value>
		internal string Prefix
		{
			get
			{
				string result = "";
				int index = this.value.IndexOf(":");

				if (index != -1)
				{
					result = this.value.Substring(0, index);
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the local name.
		/// </summary>
		/// <value>The name of the local.</value>
		internal string LocalName
		{
			get
			{
				string result = this.value;
				int index = this.value.IndexOf(":");

				if (index != -1)
				{
					result = this.value.Substring(index + 1);
				}

				return result;
			}
		}

		/// <summary>
		/// Serves as a hash function for a <see cref="T:Mivoza.Pdf.Core.Xml.XmlName"/> object.
		/// </summary>
		/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}

		/// <summary>
		/// Determines whether the specified <see cref="object"/> is equal to the current <see cref="object"/>.
		/// </summary>
		/// <param name="obj">Obj.</param>
		public override bool Equals(object obj)
		{
			bool result = false;
			XmlName name = obj as XmlName;

			if (name != null)
			{
				result = this.value.Equals(name.Value);
			}

			return result;
		}

		/// <summary>
		/// Returns a <see cref="string"/> that represents the current <see cref="object"/>.
		/// </summary>
		public override string ToString()
		{
			return this.value;
		}
	}
}
