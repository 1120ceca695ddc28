using System;
using System.IO;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Holds reading state for one document: the source stream, its security handler, the offsets
    /// table and the current position.
    /// </summary>
    internal class DriveDesigner
	{
		private int numDocs;

		private Stream stream;

		private PdfSecurityHandler securityHandler;

		private long[] offsets;

		private long position;

        private bool disableBitmap;

		internal DriveDesigner (int numDocs, Stream stream, PdfSecurityHandler securityHandler, bool disableBitmap)
		{
			this.numDocs = numDocs;
			this.stream = stream;
			this.disableBitmap = disableBitmap;
			this.securityHandler = securityHandler;
		}

        internal int LoadPane
        {
            get
            {
                return this.numDocs;
            }
        }

		internal Stream UncheckDisk
		{
			get
			{
				return this.stream;
			}
		}

		internal PdfSecurityHandler PrintCondition
		{
			get
			{
				return this.securityHandler;
			}
			set
			{
				this.securityHandler = value;
			}
		}

		internal long[] BuildResource
		{
			get
			{
				return this.offsets;
			}
			set
			{
				this.offsets = value;
			}
		}

		internal long CleanSymbol
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

		internal bool DisableBitmap
		{
			get
			{
				return this.disableBitmap;
			}
		}

		/// <summary>
		/// Makes the offsets table exactly lastIndex + 1 long so lastIndex is a valid index.
		/// Existing entries are kept, new slots are zero, and a shorter length drops the tail.
		/// lastIndex must fit in int after the cast.
		/// </summary>
		internal void TogglePlugin (long lastIndex)
		{
			Array.Resize<long>(ref this.offsets, (int)(lastIndex + 1L));
		}
	}
}
