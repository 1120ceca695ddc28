using Mivoza.Pdf.Core;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represent PDF string COS object. 
	/// </summary>
	public class PdfCosString : PdfCosObject
	{
		#region Fields

		private string textValue;
		private byte[] binaryValue;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfCosString class.
		/// </summary>
		public PdfCosString()
		{
			objectType = PdfCosObjectType.String;
		}

		/// <summary>
		/// Initializes a new instance of the PdfCosString class.
		/// </summary>
		/// <param name="value">String value to construct object from.</param>
		public PdfCosString(string value) : this()
		{
			textValue = value;
		}

		/// <summary>
		/// Initializes a new instance of the PdfCosString class.
		/// </summary>
		/// <param name="value">Binary string value to construct object from.</param>
		internal PdfCosString(byte[] value) : this()
		{
			this.binaryValue = value;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets or sets COS string value.
		/// </summary>
		public string Value
		{
			get
			{
				return this.textValue;
			}
			set
			{
				// Setting text clears the binary form so serialization uses the new text instead
				// of stale bytes.
				textValue = value;
				binaryValue = null;
			}
		}

		/// <summary>
		/// Gets or sets COS string binary value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] BinaryValue
		{
			get 
			{
				return this.binaryValue;
			}
			internal set
			{
				this.binaryValue = value;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return textValue;
		}

		/// <summary>
		/// Implements object serialization logic.
		/// </summary>
		/// <param name="saveContext">COS object writer.</param>
		/// <param name="objectNumber">Random access stream.</param>
		internal override void WriteTo(SaveContext saveContext, long objectNumber)
		{
			// The text form is converted first but is replaced whenever binary bytes are present,
			// so binary data takes priority over Value.
			byte[] binaryString = PdfStringUtils.EncodeTextString(textValue);
			if (binaryValue != null)
			{
				binaryString = binaryValue;
			}

			if (binaryString != null)
			{
				// Encryption receives the object number as an int, with generation zero; the
				// encrypted bytes, not the plain ones, are what get escaped below.
				binaryString = saveContext.SecurityHandler.Encrypt(binaryString, (int)objectNumber, 0);
			}

			// A null result still writes an empty pair of parentheses.
			this.WriteLiteralString(saveContext.Stream, binaryString);
		}

		internal void WriteLiteralString(Stream stream, byte[] bytes)
		{
			//(
			stream.WriteByte(40);

			// string...
			if (bytes != null)
			{
				// Each special byte becomes a two-byte escape, so output can grow to twice the
				// input length plus the two parentheses; other bytes, including non-ASCII, pass
				// through unchanged.
				for (int i = 0; i < bytes.Length; i++)
				{
					if (bytes[i] == 0x0A) // \n
					{
						stream.WriteByte(0x5C); // \
						stream.WriteByte(0x6E); // n
					}
					else if (bytes[i] == 0x0D) // \r
					{
						stream.WriteByte(0x5C); // \
						stream.WriteByte(0x72); // r
					}
					else if (bytes[i] == 0x09) // \t
					{
						stream.WriteByte(0x5C); // \
						stream.WriteByte(0x74); // t
					}
					else if (bytes[i] == 0x08) // \b
					{
						stream.WriteByte(0x5C); // \
						stream.WriteByte(0x62); // b
					}
					else if (bytes[i] == 0x0C) // \f
					{
						stream.WriteByte(0x5C); // \
						stream.WriteByte(0x66); // f
					}
					else if (bytes[i] == 0x5C) // \ (back slash)
					{
						stream.WriteByte(0x5C); // \
						stream.WriteByte(0x5C); // \
					}
					else if (bytes[i] == 0x28) // ( 
					{
						stream.WriteByte(0x5C); // \
						stream.WriteByte(0x28); // (
					}
					else if (bytes[i] == 0x29) // )
					{
						stream.WriteByte(0x5C); // \
						stream.WriteByte(0x29); // )
					}
					else
					{
						stream.WriteByte(bytes[i]);
					}
				}
			}

			//)
			stream.WriteByte(41);
		}

		/// <summary>
		/// Determines whether the specified System.Object is equal to the current System.Object.
		/// <para />Note: important method returns true only if specified System.Object logically matches to the current System.Object.
		/// </summary>
		/// <param name="objectToMatch">The object with which to compare this PdfCosString instance.</param>
		/// <returns>true if specified System.Object logically matches to the current System.Object; otherwise, false.</returns>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosString objToMatch = objectToMatch as PdfCosString;
			if (objToMatch == null)
			{
				return false;
			}

			// Both the text value and the binary bytes are compared.
			return objToMatch.Value == Value
				&& (objToMatch.BinaryValue == BinaryValue
					|| (objToMatch.BinaryValue != null && BinaryValue != null && objToMatch.BinaryValue.SequenceEqual(BinaryValue)));
		}

		internal override PdfCosObject Clone()
		{
			// The copy carries the text and a copy of the binary bytes.
			return new PdfCosString(textValue) { binaryValue = binaryValue == null ? null : (byte[])binaryValue.Clone() };
		}

		#endregion
	}
}
