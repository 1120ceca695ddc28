using Mivoza.Pdf.Core.Cos;

using System.ComponentModel;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Helper object used to workaround unbreakable references in PDF model
	/// </summary>
	internal class EditorStream : PdfCosObject, IIndirectObject
	{
		private PdfCosObject containedObject;

		private long number;

		private long generationNumber;

		protected int previousReason;

		protected int lockInstance;

		/// <summary>
		/// Wraps a value so a dictionary writes an indirect reference to it instead of the value
		/// inline.
		/// </summary>
		internal EditorStream(PdfCosObject containedObject)
		{
			this.activeContainer = PdfCosObjectType.CosContainer;

			this.containedObject = containedObject;
		}

		internal PdfCosObject ClearPartition => this.containedObject;

		/// <summary>
		/// Irrelevant and internal. Returns the same value as get_/set_CheckActivity() method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			// Always returns the assigned object number; the setter ignores its value.
			get
			{
				return this.CheckActivity;
			}

			set
			{
			}
		}

		internal long CheckActivity
		{
			get
			{
				return this.number;
			}
			set
			{
				this.number = value;
			}
		}

		internal long IncreaseMenuItem
		{
			get
			{
				return this.generationNumber;
			}
			set
			{
				this.generationNumber = value;
			}
		}
        
		/// <summary>
		/// Assigns a number at most once per save pass, compared through the pass identifier; a
		/// second call in the same pass returns the counter unchanged, so the counter advances by
		/// one only on the first call.
		/// </summary>
		internal long ShowVector(SaveContext saveContext, long objectNumber)
		{
			if (saveContext.SaveId != this.previousReason)
			{
				this.previousReason = saveContext.SaveId;
				this.number = objectNumber;
				objectNumber++;
			}

			return objectNumber;
		}

		/// <summary>
		/// Irrelevant and internal
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return this.ShowVector(saveContext as SaveContext, objectNumber);
		}

		internal override void ListAction(SaveContext saveContext, long objectNumber)
		{
			// Guards against writing the same object twice in one save pass when several entries
			// refer to it.
			if (saveContext.SaveId != this.lockInstance)
			{
				this.lockInstance = saveContext.SaveId;

				// Records the byte offset where this object starts, before anything is written for
				// it.
				saveContext.Offsets[this.number] = saveContext.Stream.Position;
                PdfTokenWriter.WriteInteger(saveContext.Stream, this.number);
                PdfTokenWriter.WriteAscii(saveContext.Stream, "0 obj\n");
				// The wrapped value is written inside the obj block with this wrapper's own
				// number.
				this.ClearPartition.ListAction(saveContext, this.number);
                PdfTokenWriter.WriteAscii(saveContext.Stream, "\nendobj\n");
			}
		}
		/// <summary>
		/// Irrelevant and internal
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
			this.ListAction(saveContext as SaveContext, objectNumber);
		}
	}
}
