namespace Mivoza.Pdf
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Graphics;

	/// <summary>
	/// Represents a base class for PDF content stream container.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfContentStreamContainer
	{
		/// <summary>
		/// The container for PDF content stream properties.
		/// </summary>
		protected PdfCosDictionaryContainer contentStreamContainer;

		/// <summary>
		/// Initializes a new instance of the PdfContentStreamContainer class.
		/// </summary>
		/// <param name="contentStreamContainer">A PdfCosDictionaryContainer that is the container for PDF content stream properties.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfContentStreamContainer(PdfCosDictionaryContainer contentStreamContainer)
		{
			this.contentStreamContainer = contentStreamContainer;
		}

		/// <summary>
		/// Gets or sets the container for PDF content stream properties.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionaryContainer ContentStreamContainer
		{
			get
			{
				return this.contentStreamContainer;
			}
			set
			{
				this.contentStreamContainer = value;
			}
		}

		internal virtual void RegisterConfig()
		{
		}

		internal virtual void WritePrologue()
		{
		}

		/// <summary>
		/// Checking available vector object and returns resource vector object's id.
		/// </summary>
		/// <param name="xObject">Cos object to check available identifier.</param>
		/// <returns>Returns resource vector object's id.</returns>
		internal string RegisterXObject(PdfCosDictionary xObject)
		{
			// A missing Resources dictionary is created and attached here, so registering always
			// leaves one in place.
			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources == null)
			{
				resources = new PdfCosDictionary();
				this.contentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosDictionary vectors = resources[PdfNames.XObject] as PdfCosDictionary;

			if (vectors == null)
			{
				vectors = new PdfCosDictionary();
				resources[PdfNames.XObject] = vectors;
			}

			string id = "";

			// An object already registered is matched by reference, so it keeps its existing name
			// instead of getting a second entry.
			foreach (KeyValuePair<PdfCosName, PdfCosObject> kvp in vectors.Items)
			{
				if (kvp.Value == xObject)
				{
					id = kvp.Key.Value;

					break;
				}
			}

			// The name is built with a leading slash and probed as "/XO0", "/XO1" and so on until
			// a free one is found; with "/XO0" and "/XO1" taken, the new object becomes "/XO2".
			if (id.Length == 0)
			{
				int index = 0;

				// The returned string carries the leading slash, so callers can write it straight
				// into the content stream.
				id = string.Format("/XO{0}", index);

				while (vectors[id] != null)
				{
					index++;

					id = string.Format("/XO{0}", index);
				}

				vectors[id] = xObject;
			}

			return id;
		}

		/// <summary>
		/// Checking available color space object and returns resource color space object's id.
		/// </summary>
		/// <param name="colorSpace">Color space object to check available identifier.</param>
		/// <returns>Returns resource color space object's id.</returns>
		internal string RegisterColorSpace(PdfColorSpace colorSpace)
		{
			// Device RGB, CMYK and gray are returned by their own name and never added to the
			// ColorSpace dictionary.
			if (colorSpace.Type == PdfColorSpaceType.Rgb ||
				colorSpace.Type == PdfColorSpaceType.Cmyk ||
				colorSpace.Type == PdfColorSpaceType.Gray)
			{
				return colorSpace.ContentStreamName;
			}

			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources == null)
			{
				resources = new PdfCosDictionary();
				this.contentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosDictionary colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;

			if (colorSpaces == null)
			{
				colorSpaces = new PdfCosDictionary();
				resources[PdfNames.ColorSpace] = colorSpaces;
			}

			string id = "";

			foreach (KeyValuePair<PdfCosName, PdfCosObject> kvp in colorSpaces.Items)
			{
				// Colour spaces are matched on their underlying COS object, so two wrappers around
				// the same object share one name.
				if (kvp.Value == colorSpace.CosColorSpaceObject)
				{
					id = kvp.Key.Value;

					break;
				}
			}

			if (id.Length == 0)
			{
				int index = 0;

				// Same naming rule as for vectors: first free name among "/CS0", "/CS1" and so on.
				id = string.Format("/CS{0}", index);

				while (colorSpaces[id] != null)
				{
					index++;

					id = string.Format("/CS{0}", index);
				}

				colorSpaces[id] = colorSpace.CosColorSpaceObject;
			}

			return id;
		}

		/// <summary>
		/// Checking available font object and returns resource font object's id.
		/// </summary>
		/// <param name="font">Font object to check available identifier.</param>
		/// <returns>Returns resource font object's id.</returns>
		internal string RegisterFont(PdfFont font)
		{
			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources == null)
			{
				resources = new PdfCosDictionary();
				this.contentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;

			if (fonts == null)
			{
				fonts = new PdfCosDictionary();
				resources[PdfNames.Font] = fonts;
			}

			string id = "";

			// Fonts are matched on the COS object they wrap; a different object with equal content
			// still gets a new "/F" name.
			foreach (KeyValuePair<PdfCosName, PdfCosObject> kvp in fonts.Items)
			{
				if (kvp.Value == font.CosDictionary)
				{
					id = kvp.Key.Value;

					break;
				}
			}

			if (id.Length == 0)
			{
				int index = 0;

				id = string.Format("/F{0}", index);

				while (fonts[id] != null)
				{
					index++;

					id = string.Format("/F{0}", index);
				}

				fonts[id] = font.CosDictionary;
			}

			return id;
		}

		/// <summary>
		/// Checking available graphic state object and returns resource graphic state object's id.
		/// </summary>
		/// <param name="graphicState">Graphic state object to check available identifier.</param>
		/// <returns>Returns resource graphic state object's id.</returns>
		internal string RegisterGraphicsState(PdfExtendedGraphicState graphicState)
		{
			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources == null)
			{
				resources = new PdfCosDictionary();
				this.contentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosDictionary graphicsStates = resources[PdfNames.ExtGState] as PdfCosDictionary;

			if (graphicsStates == null)
			{
				graphicsStates = new PdfCosDictionary();
				resources[PdfNames.ExtGState] = graphicsStates;
			}

			string id = "";

			// Graphics states follow the same rule, with names "/GS0", "/GS1" and so on.
			foreach (KeyValuePair<PdfCosName, PdfCosObject> kvp in graphicsStates.Items)
			{
				if (kvp.Value == graphicState.DictionaryContainer)
				{
					id = kvp.Key.Value;

					break;
				}
			}

			if (id.Length == 0)
			{
				int index = 0;

				id = string.Format("/GS{0}", index);

				while (graphicsStates[id] != null)
				{
					index++;

					id = string.Format("/GS{0}", index);
				}

				graphicsStates[id] = graphicState.DictionaryContainer;
			}

			return id;
		}

		/// <summary>
		/// Checking available pattern object and returns resource pattern object's id.
		/// </summary>
		/// <param name="pattern">Pattern object to check available identifier.</param>
		/// <returns>Returns resource pattern object's id.</returns>
		internal string RegisterPattern(PdfPattern pattern)
		{
			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources == null)
			{
				resources = new PdfCosDictionary();
				this.contentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosDictionary patterns = resources[PdfNames.Pattern] as PdfCosDictionary;

			if (patterns == null)
			{
				patterns = new PdfCosDictionary();
				resources[PdfNames.Pattern] = patterns;
			}

			string id = "";

			// Patterns follow the same rule, with names "/PAT0", "/PAT1" and so on.
			foreach (KeyValuePair<PdfCosName, PdfCosObject> kvp in patterns.Items)
			{
				if (kvp.Value == pattern.CosDictionary)
				{
					id = kvp.Key.Value;

					break;
				}
			}

			if (id.Length == 0)
			{
				int index = 0;

				id = string.Format("/PAT{0}", index);

				while (patterns[id] != null)
				{
					index++;

					id = string.Format("/PAT{0}", index);
				}

				patterns[id] = pattern.CosDictionary;
			}

			return id;
		}

		/// <summary>
		/// Checking available shading object and returns resource shading object's id.
		/// </summary>
		/// <param name="shading">Shading object to check available identifier.</param>
		/// <returns>Returns resource shading object's id.</returns>
		internal string RegisterShading(PdfShading shading)
		{
			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

			if (resources == null)
			{
				resources = new PdfCosDictionary();
				this.contentStreamContainer[PdfNames.Resources] = resources;
			}

			PdfCosDictionary shadings = resources[PdfNames.Shading] as PdfCosDictionary;

			if (shadings == null)
			{
				shadings = new PdfCosDictionary();
				resources[PdfNames.Shading] = shadings;
			}

			string id = "";

			// Shadings follow the same rule, with names "/SH0", "/SH1" and so on.
			foreach (KeyValuePair<PdfCosName, PdfCosObject> kvp in shadings.Items)
			{
				if (kvp.Value == shading.CosDictionary)
				{
					id = kvp.Key.Value;

					break;
				}
			}

			if (id.Length == 0)
			{
				int index = 0;

				id = string.Format("/SH{0}", index);

				while (shadings[id] != null)
				{
					index++;

					id = string.Format("/SH{0}", index);
				}

				shadings[id] = shading.CosDictionary;
			}

			return id;
		}

		/// <summary>
		/// Returns the nearest COS object resource.
		/// </summary>
		/// <param name="resourceType">Resource type name.</param>
		/// <param name="resourceID">Resource identifier.</param>
		/// <returns>Returns nearest resource.</returns>
		private PdfCosObject FindResource(PdfCosName resourceType, PdfCosName resourceID)
		{
			// Looks first in this container's own resources, then walks up the Parent chain, so a
			// nearer level shadows an entry of the same name higher up.
			PdfCosObject resource = null;

			PdfCosDictionary resources = this.contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			PdfCosDictionary parent = this.contentStreamContainer;

			while (resource == null)
			{
				// A level without Resources, or without a sub-dictionary of this type, is skipped
				// rather than ending the search.
				if (resources != null)
				{
					PdfCosDictionary container = resources[resourceType] as PdfCosDictionary;

					if (container != null)
					{
						resource = container[resourceID];
					}
				}

				if (resource == null)
				{
					// The walk stops at the first level with no Parent and then returns null.
					if ((parent = parent[PdfNames.Parent] as PdfCosDictionary) == null)
					{
						break;
					}

					resources = parent[PdfNames.Resources] as PdfCosDictionary;
				}
			}

			return resource;
		}

		/// <summary>
		/// Gets a PDF graphics state resource with the specified resource name.
		/// </summary>
		/// <param name="gsID">A PDF graphics state resource name.</param>
		/// <returns>Returns the PDF graphics state resource with the specified resource name.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetGraphicsStateResource(PdfCosName gsID)
		{
			// A resource found under the name but of another COS type also comes back as null
			// because of the cast.
			return this.FindResource(PdfNames.ExtGState, gsID) as PdfCosDictionary;
		}

		/// <summary>
		/// Gets a PDF form XObject resource with the specified resource name.
		/// </summary>
		/// <param name="xObjectID">A PDF form XObject resource  name.</param>
		/// <returns>Returns the PDF form XObject resource with the specified resource name.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosStream GetXObjectResource(PdfCosName xObjectID)
		{
			return this.FindResource(PdfNames.XObject, xObjectID) as PdfCosStream;
		}

		/// <summary>
		/// Gets a PDF font resource with the specified resource name.
		/// </summary>
		/// <param name="fontID">A PDF font resource name.</param>
		/// <returns>Returns the PDF font resource with the specified resource name.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetFontResource(PdfCosName fontID)
		{
			return this.FindResource(PdfNames.Font, fontID) as PdfCosDictionary;
		}

		/// <summary>
		/// Gets a PDF color space resource with the specified resource name.
		/// </summary>
		/// <param name="colorSpaceID">A PDF color space resource name.</param>
		/// <returns>Returns the PDF color space resource with the specified resource name.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosObject GetColorSpaceResource(PdfCosName colorSpaceID)
		{
			// Returned uncast, since a colour space may be stored as a name or an array rather
			// than a dictionary.
			return this.FindResource(PdfNames.ColorSpace, colorSpaceID);
		}

		/// <summary>
		/// Gets a PDF pattern resource with the specified resource name.
		/// </summary>
		/// <param name="patternID">A PDF pattern resource name.</param>
		/// <returns>Returns the PDF pattern resource with the specified resource name.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetPatternResource(PdfCosName patternID)
		{
			return this.FindResource(PdfNames.Pattern, patternID) as PdfCosDictionary;
		}

		/// <summary>
		/// Gets a PDF shading resource with the specified resource name.
		/// </summary>
		/// <param name="shadingID">A PDF shading resource name.</param>
		/// <returns>Returns the PDF shading resource with the specified resource name.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetShadingResource(PdfCosName shadingID)
		{
			return this.FindResource(PdfNames.Shading, shadingID) as PdfCosDictionary;
		}
	}
}
