using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Represents PDF operator class.
	/// </summary>
	internal class PdfCosRawToken : PdfCosObject
	{
		#region Fields

		private string dataToToken;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfCosRawToken class.
		/// </summary>
		internal PdfCosRawToken()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfCosRawToken class.
		/// </summary>
		/// <param name="value">Operator to construct class from.</param>
		internal PdfCosRawToken(string value)
		{
			Value = value;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets or sets token string.
		/// </summary>
		internal string Value
		{
			get
			{
				return dataToToken;
			}
			set
			{
				// An empty token would serialize as nothing, so both null and empty are rejected;
				// the parameterless constructor still leaves the field null until this is set.
				if (value == null || value.Length == 0)
				{
					throw new ArgumentNullException("Value property cannot be null or empty.");
				}

				dataToToken = value;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return dataToToken;
		}

		/// <summary>
		/// Implements object serialization logic.
		/// </summary>
		/// <param name="saveContext">COS object writer.</param>
		/// <param name="objectNumber">Random access stream.</param>
		internal override void WriteTo(SaveContext saveContext, long objectNumber)
		{
			// The token is written raw, with no delimiters, escaping or encryption, unlike a
			// string object.
			PdfTokenWriter.WriteAscii(saveContext.Stream, ToString());
		}

		/// <summary>
		/// Determines whether the specified System.Object is equal to the current System.Object.
		/// <para />Note: important method returns true only if specified System.Object logically matches to the current System.Object.
		/// </summary>
		/// <param name="objectToMatch">The object with which to compare this PdfCosRawToken object.</param>
		/// <returns>true if specified System.Object logically matches to the current System.Object; otherwise, false.</returns>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosRawToken token = objectToMatch as PdfCosRawToken;
			if (token == null)
			{
				return false;
			}

			// Compares by ordinal string value, so two tokens with the same operator text match
			// even if they are different instances.
			return token.Value == this.Value;
		}
		#endregion
	}
}
