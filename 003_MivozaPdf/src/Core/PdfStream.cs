using System;
using System.IO;

namespace Mivoza.Pdf.Core
{
	/// <summary>
	/// Represents the base class for raw binary stream. It cannot be inherited from this library.
	/// </summary>
	/// <exclude/>
	public abstract class PdfStream : Stream
	{
		// needed for internal use
		public PdfStream() : base()
		{
		}

		/// <summary>
		/// Returns the next byte without advancing the position.
		/// </summary>
		/// <returns>the next byte regardless</returns>
		public virtual int Peek()
		{
			// -1 means "no byte" for streams that do not override Peek.
			return -1;
		}

		/// <summary>
		/// Writes the entire contents of this PdfStream to another stream.
		/// </summary>
		public virtual void WriteTo(Stream stream)
		{
		}

		/// <summary>
		/// Creates an independent copy of current stream so that it can be safely read or modified independently.
		/// </summary>
		public virtual PdfStream Clone()
		{
			// Derived streams must override this to support Clone.
			throw new NotSupportedException();
		}
	}
}
