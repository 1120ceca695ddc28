using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Collection of alternate images.
	/// </summary>
	public class PdfAlternateImageCollection : Collection<PdfAlternateImage>
	{
		#region Fields

        private PdfCosArray alternatesArray;

		#endregion

		#region Constructors

        /// <summary>
		/// Creates instance of alternate image collection.
		/// </summary>
		public PdfAlternateImageCollection()
		{
			alternatesArray = new PdfCosArray();
		}

		#endregion

		#region Properties

        #region internal PdfCosArray CosArray

        /// <summary>
		/// Gets cos array the represents alternate images.
		/// </summary>
		internal PdfCosArray CosArray
		{
			get
			{
				return alternatesArray;
			}
		}

		#endregion

		#endregion

		#region Methods

        #region InsertItem(Int32 index, PdfAlternateImage alternateImage)

        /// <summary>
		/// Inserts an alternate image into the collection at specified position.
		/// </summary>
		/// <param name="index">The position where to insert alternate image. </param>
		/// <param name="alternateImage">The object to insert. Can not be null.</param>
		protected override void InsertItem(Int32 index, PdfAlternateImage alternateImage)
		{
            // An alternate whose dictionary is already in the array is silently ignored. Both the
            // list and the array skip it, so they stay the same length and in step.
            if (alternatesArray.IndexOf(alternateImage.CosDictionary) == -1)
            {
                base.InsertItem(index, alternateImage);
                alternatesArray.Insert(index, alternateImage.CosDictionary);
            }
		}

        #endregion

        #region SetItem(Int32 index, PdfAlternateImage alternateImage)

        /// <summary>
		/// Sets alternate image at specified position of the collection.
		/// </summary>
		/// <param name="index">The position to set the item to.</param>
		/// <param name="alternateImage">The image to set. Can not be null.</param>
		protected override void SetItem(Int32 index, PdfAlternateImage alternateImage)
		{
			// Here, unlike InsertItem, there is no duplicate check, so the same dictionary can end
			// up in the array twice.
			base.SetItem(index, alternateImage);
			alternatesArray[index] = alternateImage.CosDictionary;
		}

        #endregion

        #region void RemoveItem(Int32 index)

        /// <summary>
		/// Removes the alternate image at the specified position of the collection.
		/// </summary>
		/// <param name="index">The position of the item to remove. </param>
		protected override void RemoveItem(Int32 index)
		{
			// The dictionary is captured before the base removal, because this[index] refers to a
			// different item afterwards.
			PdfCosDictionary removedDictionary = this[index].CosDictionary;
		    base.RemoveItem(index);
			// Removal is by value, so if the dictionary appears twice, the first match is the one
			// taken out.
			alternatesArray.Remove(removedDictionary);
		}

        #endregion

        #region void ClearItems()

        /// <summary>
		/// Removes all items from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// The list and the array are cleared together so that the list and the COS array stay
			// matched.
			base.ClearItems();
			alternatesArray.Clear();
		}

		#endregion

		#endregion
	}
}
