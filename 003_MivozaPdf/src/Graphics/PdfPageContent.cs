/*
 * Wraps a page's content as a form XObject, so the page can be handled like any other form. The
 * constructor names the form and then builds its stream from the page dictionary: the page's one
 * or many content streams become one stream, its resources are copied, and its BBox and Matrix
 * come from the crop box and the Rotate value. Width and Height read back the source size that
 * this build stores on the stream, so they are only meaningful after construction.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics {
	/// <summary>
	/// Represents the content of PDF page.
	/// </summary>
	public class PdfPageContent :PdfFormXObject {

		internal PdfPageContent( PdfCosDictionary pageDictionary )
			: base( new PdfCosStream() ) {

			// Format "N" gives 32 hex digits with no hyphens, so each instance gets its own form
			// name.
			string guid = Guid.NewGuid( ).ToString( "N" ).ToUpper();

			this.ContentStreamContainer[ PdfNames.Subtype ] = PdfNames.Form;
			this.ContentStreamContainer[ PdfNames.Name ] = new PdfCosName( "/PageContent_" + guid );
			this.BuildFormStream( pageDictionary );
		}

		/// <summary>
		/// Builds the form stream from the page contents, boxes, resources and rotation.
		/// </summary>
		private void BuildFormStream( PdfCosDictionary pageDictionary ) {
			PdfCosArray pdfPageContentValue = null;
			// Contents may be a single stream or an array of streams, so both forms are normalized
			// into one array.
			PdfCosStream singleContents = pageDictionary[ PdfNames.Contents ] as PdfCosStream;

			if( singleContents == null ) {
				pdfPageContentValue = pageDictionary[ PdfNames.Contents ] as PdfCosArray;
				if( pdfPageContentValue == null ) {
					pdfPageContentValue = new PdfCosArray();
				}
			}
			else {
				pdfPageContentValue = new PdfCosArray();
				pdfPageContentValue.Add( singleContents );
			}

			PdfCosArray mediaBoxValue = pageDictionary[ PdfNames.MediaBox ] as PdfCosArray;
			PdfCosArray cropBoxValue = pageDictionary[ PdfNames.CropBox ] as PdfCosArray;
			if( cropBoxValue == null ) {
				// With no CropBox, the MediaBox serves as the visible area.
				cropBoxValue = mediaBoxValue;
			}

			PdfCosStream streamContainer = this.ContentStreamContainer as PdfCosStream;

			streamContainer[ PdfNames.Type ] = PdfNames.XObject;
			streamContainer[ PdfNames.Subtype ] = PdfNames.Form;
			streamContainer[ PdfNames.BBox ] = cropBoxValue;

			// Zero or several streams are decoded and joined into one Flate-compressed stream.
			if( pdfPageContentValue.Length != 1 ) {
				streamContainer.InternalStream = new PdfBlockStream( );

				for( int i = 0; i < pdfPageContentValue.Length; i++ ) {
					singleContents = pdfPageContentValue[ i ] as PdfCosStream;
					singleContents.DecodedStream.WriteTo( streamContainer.InternalStream );
					// A space between streams keeps the last token of one stream from merging with
					// the first token of the next.
					streamContainer.InternalStream.WriteByte( 32 );
				}

				streamContainer.InternalStream = StreamFilters.FlateCompress( streamContainer.InternalStream );
				streamContainer[ PdfNames.Filter ] = PdfNames.FlateDecode;
			}
			else {
				// This path handles exactly one content stream; an empty or absent Contents takes
				// the joining path above and yields an empty stream.
				streamContainer.InternalStream = ( pdfPageContentValue[ 0 ] as PdfCosStream ).InternalStream;
				// The encoded bytes are shared as they are, so the original Filter must go with
				// them for them to decode.
				streamContainer[ PdfNames.Filter ] = ( pdfPageContentValue[ 0 ] as PdfCosStream )[ PdfNames.Filter ];
			}

			PdfCosDictionary resourcesValue = pageDictionary[ PdfNames.Resources ] as PdfCosDictionary;
			if( resourcesValue != null ) {
				streamContainer[ PdfNames.Resources ] = resourcesValue;
			}

			double left = cropBoxValue.GetElementAsNumber( 0 );
			double bottom = cropBoxValue.GetElementAsNumber( 1 );
			double right = cropBoxValue.GetElementAsNumber( 2 );
			double top = cropBoxValue.GetElementAsNumber( 3 );

			double[] normalCropBox = new double[ 4 ];
			double[] matrix = null;

			normalCropBox[ 0 ] = left;
			normalCropBox[ 1 ] = bottom;
			normalCropBox[ 2 ] = right;
			normalCropBox[ 3 ] = top;

			int rotation = pageDictionary.GetEntryAsInt( "/Rotate", 0 );
			// Brings any Rotate value into 0 to 359; for example -90 becomes ((-90 % 360) + 360) %
			// 360 = 270.
			rotation = ( ( rotation % 360 ) + 360 ) % 360;

			switch( rotation ) {
				case 90: {
					streamContainer[ "/XFSPDF:SourceWidth" ] = new PdfCosNumber( Math.Abs( top - bottom ) );
					streamContainer[ "/XFSPDF:SourceHeight" ] = new PdfCosNumber( Math.Abs( right - left ) );
					// Maps (x, y) to (y - bottom, right - x); with crop box [0 0 600 800], the
					// point (600, 0) goes to (0, 0) and (0, 800) goes to (800, 600), so the
					// rotated content fills 800 by 600.
					matrix = new double[ ] { 0, -1, 1, 0, -bottom, right };
					break;
				}

				case 180: {
					streamContainer[ "/XFSPDF:SourceWidth" ] = new PdfCosNumber( Math.Abs( right - left ) );
					streamContainer[ "/XFSPDF:SourceHeight" ] = new PdfCosNumber( Math.Abs( top - bottom ) );
					matrix = new double[ ] { -1, 0, 0, -1, right, top };
					break;
				}

				case -90:
				case 270: {
					streamContainer[ "/XFSPDF:SourceWidth" ] = new PdfCosNumber( Math.Abs( top - bottom ) );
					streamContainer[ "/XFSPDF:SourceHeight" ] = new PdfCosNumber( Math.Abs( right - left ) );
					matrix = new double[ ] { 0, 1, -1, 0, top, -left };
					break;
				}

				case 0: {
					streamContainer[ "/XFSPDF:SourceWidth" ] = new PdfCosNumber( Math.Abs( right - left ) );
					streamContainer[ "/XFSPDF:SourceHeight" ] = new PdfCosNumber( Math.Abs( top - bottom ) );
					// With crop box [10 20 610 820], this shift moves the corner (10, 20) to the
					// origin.
					matrix = new double[ ] { 1, 0, 0, 1, -left, -bottom };
					break;
				}

				default: {
					break;
				}
			}

			streamContainer[ PdfNames.BBox ] = new PdfCosArray( normalCropBox );
			streamContainer[ PdfNames.Matrix ] = new PdfCosArray( matrix );
		}

		/// <summary>
		/// Gets width of content bounding box.
		/// </summary>
		public override double Width {
			get {
				// Returns 0.0 when the stored source width entry is absent.
				return this.contentStreamContainer.GetEntryAsNumber( "/XFSPDF:SourceWidth", 0.0 );
			}
		}

		/// <summary>
		/// Gets height of content bounding box.
		/// </summary>
		public override double Height {
			get {
				return this.contentStreamContainer.GetEntryAsNumber( "/XFSPDF:SourceHeight", 0.0 );
			}
		}
	}
}
