using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Collection of PDF document output intent.
	/// </summary>
	public class PdfOutputIntentCollection : Collection<PdfOutputIntent>
	{
		#region Internal Fields

		#endregion

		#region Private Statements

		/// <summary>
		/// Output intents array.
		/// </summary>
		private PdfCosArray _intents;

		#endregion Statements
		
        #region Building functions

        /// <summary>
		/// Initializes a new instance of the <see cref="PdfOutputIntentCollection"/> class.
		/// </summary>
		public PdfOutputIntentCollection()
        {
			_intents = new PdfCosArray();
        }

		/// <summary>
		/// Initializes a new instance of the internal<see cref="PdfOutputIntentCollection"/> class.
		/// </summary>
		/// <param name="intents">PDF output intent array.</param>
		internal PdfOutputIntentCollection(PdfCosArray intents)
		{
			_intents = intents;

			// Entries that are not dictionaries are skipped. The base insert is called directly,
			// so the existing array is not appended to a second time.
			for (int i = 0; i < intents.Length; i++)
			{
				PdfCosDictionary intentDictionary = (intents[i] as PdfCosDictionary);
				if (intentDictionary != null)
				{
					PdfOutputIntent outputIntent = new PdfOutputIntent(intentDictionary);
					base.InsertItem(this.Count, outputIntent);
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets output intents array.
		/// </summary>
		internal PdfCosArray Container
		{
			get { return IntentsArray; }
		}

		internal PdfCosArray IntentsArray
		{
			get { return _intents; }
			set { _intents = value; }
		}		
        #endregion

		#region Public Methods

		#endregion

		#region Misc
		/// <summary>
		/// Inserts PDF output intent.
		/// </summary>
		/// <param name="index">Insert position.</param>
		/// <param name="newItem">Item to insert.</param>
		protected override void InsertItem(int index, PdfOutputIntent newItem)
		{
			// An intent already in the collection is ignored silently; otherwise the list and the
			// underlying array are kept at the same indices.
			if (base.IndexOf(newItem) == -1)
			{
				base.InsertItem(index, newItem);

				_intents.Insert(index, newItem.IntentDictionary);
			}
		}

		/// <summary>
		/// Replace PDF output intent, but does not delete it.
		/// </summary>
		/// <param name="index">Replace position.</param>
		/// <param name="newItem">Item to replace.</param>
		protected override void SetItem(int index, PdfOutputIntent newItem)
		{
			// Without the duplicate check used on insert, the same intent can end up at two
			// positions.
			base.SetItem(index, newItem);
			_intents[index] = newItem.IntentDictionary;
		}

		/// <summary>
		/// Remove PDF output intent.
		/// </summary>
		/// <param name="index">Remove position.</param>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			_intents.RemoveAt(index);
		}

		/// <summary>
		/// Clear output intents.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			_intents.Clear();
		}
		#endregion
    }
}
