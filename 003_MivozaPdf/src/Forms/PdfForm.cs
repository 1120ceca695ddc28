using System;

using System.Collections.Generic;

using System.IO;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Core.Xml;

using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents form fields in a PDF document.
	/// </summary>
	public class PdfForm
	{
		/// <summary>
		/// Represents a collection of fields in the form.
		/// </summary>
		private PdfFieldCollection fields = null;
		
		/// <summary>
		/// Represents a collection of calculated fields.
		/// </summary>
		private PdfCalculatedFieldCollection calculatedFields = null;
		
		/// <summary>
		/// Represents the PDF document this form belongs to.
		/// </summary>
		private PdfFixedDocument document = null;
		
		/// <summary>
		/// Indicates that fields structure is loaded or instantiated.
		/// </summary>
		private bool pdfFormContainerLoaded = false;
		
		internal bool IsLoaded
		{
			set { pdfFormContainerLoaded = value; }
			get { return pdfFormContainerLoaded; }
		}

		/// <summary>
		/// Represents a dictionary of form field names.
		/// </summary>
		private Dictionary<string, object> formFieldNames = null;
		
		internal Dictionary<string, object> FieldNames
		{
			set { formFieldNames = value; }
			get { return formFieldNames; }
		}
		
		/// <summary>
		/// Represents a PdfCosDictionary dictionory obect that is associated with this PDF form.
		/// </summary>
		private PdfCosDictionary form = null;
		
		internal PdfCosDictionary FormDictionary
		{
			set { form = value; }
			get { return form; }
		}
		
		internal PdfCosDictionary WrappedObject
		{
			get { return form; }
		}

		internal void EstablishConnection()
		{
			LoadFields();
		}

		internal PdfFixedDocument Document
		{
			get { return document; }
		}

		/// <summary>
		/// Gets a collection of form fields.
		/// </summary>
		public PdfFieldCollection Fields
		{
			get { return fields; }
		}
		
		/// <summary>
		/// Gets a collection of calculated form fields.
		/// </summary>
		public PdfCalculatedFieldCollection CalculatedFields
		{
			get { return calculatedFields; }
		}
		
		/// <summary>
		/// Indicates whether to construct appearance streams and appearance dictionaries for all widget annotations
		/// in the document. Default value is false.
		/// </summary>
		/// <remarks>
		/// Setting this value to true, forces PDF viewers to re-create appearance streams and disregard existing 
		/// appearance streams.
		/// </remarks>
		public bool NeedAppearances
		{
			get { return form.GetEntryAsBool("/NeedAppearances", false); }
			set { form[PdfNames.NeedAppearances] = new PdfCosBoolean(value); }	
		}
		
		/// <summary>
		/// Represents a PdfForm container class. It is instantiated via the PdfFixedDocument object.
		/// </summary>
		/// <param name="document">A PdfFixedDocument object to which this PdfForm object is associated with.</param>
		/// <param name="form">A dictionary that holds the AcroForm entry of the document.</param>
		internal PdfForm(PdfFixedDocument document, PdfCosDictionary form)
		{
			// Keeps the owning document so field loading can match widgets to pages and export can
			// read the document ID.
			this.document = document;
			
			// check if form dictionary exists in the document
			this.form = form[PdfNames.AcroForm] as PdfCosDictionary;
				
			// A document without an AcroForm entry gets a new one with an empty Fields array, so
			// every later method can assume form and its Fields array exist.
			if (this.form == null)
			{
				this.form = new PdfCosDictionaryContainer();
				this.form[PdfNames.Fields] = new PdfCosArray();
				form[PdfNames.AcroForm] = this.form;
			}
			
			fields = new PdfFieldCollection(this);
			
			calculatedFields = new PdfCalculatedFieldCollection(this);	
			
			formFieldNames = new Dictionary<string, object>();	
		}

		/// <summary>
		/// Inserts the specified form field into the form field hierarchy.
		/// </summary>
		internal void AddToHierarchy(PdfField field, string fqn)
		{
			PdfField terminalField;
			int i;

			// A field whose fully qualified name is already registered is not added twice; its
			// widgets move to the existing terminal field instead.
			if (fields[fqn] != null)
			{	
				// get the already added field object
				terminalField = fields[fqn];
				terminalField.UpdateMergedWidget();
				field.UpdateMergedWidget();
				
				// copy widgets to the actual terminal field
				for (i = 0; i < field.Widgets.Count; i++)
				{
					// The widget is detached from the incoming field before it joins the existing
					// one.
					field.Widgets[i].Field = null;
					terminalField.Widgets.Add(field.Widgets[i]);
				}
				
				// The incoming field's own dictionaries are never linked into the tree in this
				// case.
				return;
			}
			
			PdfCosDictionary kidParent = null;
			
			PdfCosArray kids = form[PdfNames.Fields] as PdfCosArray;
			
			List<PdfCosDictionary> hierarchy;

			hierarchy = field.DictionaryChain;
			
			// the field hierarchy is merged into the form only if its root node
			// is not already part of the form fields array
			int idx = kids.IndexOf(hierarchy[0]);
			
			// When the root node is already in the Fields array the hierarchy is treated as merged
			// and nothing is done.
			if (idx == -1)
			{
				// add node to fields array
				for (int m = 0; m < hierarchy.Count; m++)
				{
					bool found = false;
					
					// get name of the hierarchy node
					string input = hierarchy[m].GetEntryAsString("/T", "");
				
					// Each level is matched by its /T name among the kids of the last matched
					// node; a match moves the search one level down.
					for (int j = 0; j < kids.Length; j++)
					{
						// if node found set root node
						
						PdfCosDictionary node = kids[j] as PdfCosDictionary;
						
						string output = node.GetEntryAsString("/T", "");
						
						if (output == input)
						{
							found = true;
							
							kidParent = node;
							
							kids = kidParent[PdfNames.Kids] as PdfCosArray;
								
							break;
						}

						
					}
					
					// A match on every level, including the last, means the terminal node already
					// exists, so its kids are moved under the existing node.
					if (found == true)
					{
						// if it is the last item of the hierarchy
						if (m + 1 == hierarchy.Count)
						{
							FormFieldHelper.SeparateWidget(kidParent);
							FormFieldHelper.SeparateWidget(hierarchy[m]);
							
							PdfCosArray nodekjKids1 = kidParent[PdfNames.Kids] as PdfCosArray;
							
							PdfCosArray kidKids = hierarchy[m][PdfNames.Kids] as PdfCosArray;
							
							for (int j = 0; j < kidKids.Length; j++)
							{
								// cast k item to a dictionary object
								PdfCosDictionary kid = kidKids[j] as PdfCosDictionary;
								
								// move the kid to the existing node
								nodekjKids1.Add(kid);
								
								// Each moved kid is repointed at the existing node so parent links
								// stay consistent with the Kids arrays.
								kid[PdfNames.Parent] = kidParent;
							}
						}
					}
					else
					{
						// The first unmatched level is attached under the deepest matched node, or
						// at the root when nothing matched; its subtree travels with it.
						if (kidParent != null)
						{
							hierarchy[m][PdfNames.Parent] = kidParent;
						}
						else
						{
							hierarchy[m][PdfNames.Parent] = null;
						}
						
						kids.Add(hierarchy[m]);
							
						// Deeper levels are not walked because they already hang under the node
						// just added.
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Detaches a field from the hierarchy, walking upward and dropping each parent left
		/// without kids.
		/// </summary>
		internal void RemoveFromHierarchy(PdfField field)
		{
			PdfCosDictionary node = field.FieldDictionary;
			
			PdfCosDictionary parent = node[PdfNames.Parent] as PdfCosDictionary;
			// iterate through the collection of parents
			while (parent != null)
			{
				// get the kids entry
				PdfCosArray parentKids = parent[PdfNames.Kids] as PdfCosArray;
				
				// if this branch ends here
				if (parentKids == null) {
					// A parent without a Kids array ends the walk, and the node reached so far is
					// then removed from the root Fields array.
					break;
				}
				
				// remove parent from field
				node[PdfNames.Parent] = null;
				
				// remove child node from parent
				parentKids.Remove(node);
				
				// A parent that still has other kids stays; clearing the node stops removal from
				// the root array.
				if (parentKids.Length > 0)
				{
					// prevent root node from being removed
					node = null;

					break;
				}
				
				// terminal node that will end up being removed from "form.Fields"
				node = parent;
				
				// get parent of parent
				parent = node[PdfNames.Parent] as PdfCosDictionary;
			}
			
			// if terminal node should be removed from "form.Fields"
			if (node != null) {
				// get the main terminal field collection
				PdfCosArray fieldsArray = form[PdfNames.Fields] as PdfCosArray;
				
				// remove the terminal from the main collection
				fieldsArray.Remove(node);

			}
		}

		/// <summary>
		/// Constructs PdfField object structure from AcroForm dictionary that usually resides within the PDF file.
		/// </summary>
		internal void LoadFields()
		{			
			// There is no AcroForm dictionary within the PDF document.
			if (form == null)
			{
				// Returning keeps an empty fields collection when there is no form dictionary.
				return;
			}

			// clear fields collection
			fields.Clear();

			// form fields hierarchy root node
			PdfCosArray kids = form[PdfNames.Fields] as PdfCosArray;

			int pp;

			// make sure all root nodes know who their parent is.
			for (pp = 0; pp < kids.Length; pp++)
			{
					PdfCosDictionary node = kids[pp] as PdfCosDictionary;
					if (node != null)
					{
						// Root nodes get the form dictionary as parent so upward walks end at a
						// known node rather than null.
						if (node[PdfNames.Parent] == null) {
							node[PdfNames.Parent] = form;
							node.IsModified = false;
						}
					}
			}

			// Kids is checked here, but the loop above already reads its Length, so a missing
			// Fields array fails before this point.
			if (kids != null) {
				// construct form field hierarchy and add them to fields collection
				FormFieldHelper.CollectFields(kids, fields);
			}

			PdfField field;
			
			// set field's form property to this instance of PdfForm
			for (int i = 0; i < fields.Count; i++)
			{
				field = fields[i];
				
				// set the form property of the field
				field.Form = this;
				
				// iterate the widges
				for (int j = 0; j < field.Widgets.Count; j++)
				{
					int pageIndex = -1;
					
					// A widget's page is found by searching every page's /Annots array for its
					// dictionary, so the cost grows with pages times widgets.
					for (int p = 0; p < document.Pages.Count; p++)
					{
						// page dictionary
						PdfCosDictionary pageDictionary = document.Pages[p].ContentStreamContainer;
						
						// get the page's annotation array
						PdfCosArray annots = pageDictionary[PdfNames.Annots] as PdfCosArray;
						
						if (annots != null && annots.IndexOf(field.Widgets[j].AttachOutline) != -1)
						{
							pageIndex = p;
							
							break;
						}
					}
					
					// A widget found on no page keeps no page and is not added to any page's field
					// list.
					if (pageIndex >= 0)
					{
						document.Pages[pageIndex].Fields.AddDirect(field);
						field.Widgets[j].Page = document.Pages[pageIndex];
					}
				}
			}

			kids = form[PdfNames.Fields] as PdfCosArray;

			// Tracks visited nodes so shared or cyclic dictionaries are handled only once and
			// recursion always ends.
			Dictionary<PdfCosDictionary, bool> processedFormFieldTreeNodes = new Dictionary<PdfCosDictionary, bool>();

			SetModifiedFlags(kids, false, processedFormFieldTreeNodes);
		}
		
		/// <summary>
		/// Drops all fields and installs a fresh, empty AcroForm in the catalog.
		/// </summary>
		internal void Reset()
		{
			fields.Clear();

			form = new PdfCosDictionaryContainer();
			form[PdfNames.Fields] = new PdfCosArray();
			document.ListGroup.Catalog[PdfNames.AcroForm] = form;
		}

		/// <summary>
		/// Traverses form field hierarchical tree and sets the flags of the nodes and
		/// of their normal appearances.
		/// </summary>
		/// <param name="kids"></param>
		internal void SetModifiedFlags(PdfCosArray kids, bool fieldsAreAnnots, Dictionary<PdfCosDictionary, bool> processedFormFieldTreeNodes)
		{
			for (int i = 0; i < kids.Length; i++)
			{				
				PdfCosDictionary node = kids[i] as PdfCosDictionary;

				// A node seen before is skipped, so the first flag value it gets stays.
				if (node != null && !processedFormFieldTreeNodes.ContainsKey(node))
				{
					node.IsModified = fieldsAreAnnots;
					
					processedFormFieldTreeNodes[node] = true;

					PdfCosArray fieldNodesKids = node[PdfNames.Kids] as PdfCosArray;
						
					if (fieldNodesKids != null)
					{
						// do the same for kid nodes
						SetModifiedFlags(fieldNodesKids, fieldsAreAnnots, processedFormFieldTreeNodes);
					}
					PdfCosDictionary apDict = node[PdfNames.AP] as PdfCosDictionary;
								
					if (apDict != null)
					{
						// Each appearance dictionary and its normal appearance get the same flag
						// as the field node that owns it.
						apDict.SetModified(fieldsAreAnnots);

						PdfCosDictionary n = apDict[PdfNames.N] as PdfCosDictionary;

						if (n != null)
						{
							n.IsModified = fieldsAreAnnots;

							n.SetModified(fieldsAreAnnots);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Imports form field data from the specified file stream. 
		/// </summary>
		/// <param name="stream">A file stream that contains form field data.</param>
		/// <param name="dataFormat">Format of the form field data.</param>
		public void ImportData(Stream stream, PdfFormDataFormat dataFormat)
		{
			// Formats are tested one by one, so an unknown value imports nothing and raises no
			// error.
			if (dataFormat == PdfFormDataFormat.FDF)
			{
				// create an FDF instance
				FdfDocument fdf = FdfDocument.Load(stream);
				
				// import data from the FDF instance
				ImportFieldValues(fdf);
			}
			
			if (dataFormat == PdfFormDataFormat.XFDF)
			{
				// create an XFdf instance
				PdfFormFieldValueDataXml xfdf = PdfFormFieldValueDataXml.Load(stream);
				
				// import data from the XFdf instance
				ImportFieldValues(xfdf);
			}
			
			if (dataFormat == PdfFormDataFormat.XML)
			{
				ImportXmlData(stream);
			}
		}

		/// <summary>
		/// Imports form field data from the specified FDF instance. 
		/// </summary>
		/// <param name="fdf">An object that contains FDF form field data.</param>
		internal void ImportFieldValues(FdfDocument fdf)
		{			
			// iterate the fields
			for (int i = 0; i < fdf.Fields.Count; i++)
			{
				// read field record
				FdfField field = fdf.Fields[i];
				
				// only the fields that are present in the document
				// are updated, no new fields are created
				PdfField eachField = fields[field.Name];
				
				// Names without a matching field are skipped, so import never creates fields.
				if (eachField != null)
				{
					// A field that rejects its value is skipped silently so the remaining fields
					// still import.
					try 
					{
						// modify the field
						eachField.ImportFdfField(field);
					}
					catch 
					{
					}
				}
			}
		}

		/// <summary>
		/// Imports form field data from the specified XFdf instance. 
		/// </summary>
		/// <param name="dataSet">An object that contains XFDF form field data.</param>
		internal void ImportFieldValues(PdfFormFieldValueDataXml dataSet)
		{
			FormFieldValueNodeCollection field = dataSet.RootNode;
			
			if (field != null)
			{
				for (int i = 0; i < field.Count; i++)
				{
					// match XML instance with PDF field
					PdfField fieldA = fields[field[i].Name];
					
					if (fieldA != null)
					{
						// As with FDF, a failing field is skipped silently.
						try {
							fieldA.ImportXfdfField(field[i]);
						}
						catch {
						}
					}
				}
			}
		}

		/// <summary>
		/// Imports form field data from the specified XML stream. 
		/// </summary>
		/// <param name="stream">A stream that contains form field data in XML format.</param>
		private void ImportXmlData(Stream stream)
		{
			XmlDocument xml = new XmlDocument();
			
			xml.Load(stream);
			
			// The root element must be named fields, matching what ExportXmlData writes.
			if (xml.Root.Name.Value != "fields")
			{
				throw new ArgumentException("The XML form data stream is not valid");
			}

			List<XmlNode> nodes = xml.Root.ChildNodes;
			
			// do the assignment
			ImportXmlNodes(nodes);
		}
		
		private void ImportXmlNodes(List<XmlNode> nodes)
		{
			// attribute that holds the original field name
			XmlName name = new XmlName("xfdf:original");
			
			// set field data
			for (int i = 0; i < nodes.Count; i++)
			{
				// get the field value
				string value1 = nodes[i].Content;
				
				// get the field xpath
				XmlNode pb = nodes[i].ParentNode;
				
				string xpath = "";

				// The dotted name is built from the node's ancestors up to the root; ancestors
				// with an xfdf:original attribute give that value, otherwise the element name. A
				// value in fields/a/b/c gives the name a.b.
				while (pb.Name.Value != "fields")
				{
					if (xpath.Length > 0)
					{
						xpath = "." + xpath;
					}
					if (pb.Attributes[name] != null && pb.Attributes[name] != "")
					{
						xpath = pb.Attributes[name] + xpath;
					}
					else
					{
						xpath = pb.Name.Value + xpath;
					}

					pb = pb.ParentNode;
				}
				
				// get the field with matching name
				PdfField field = fields[xpath];
				
				if (field != null) 
				{
					try {
						field.ImportXmlValue(value1);
					}
					catch {
					}
				}
				
				// Every child is also visited, so values at any depth are applied.
				if (nodes[i].ChildNodes != null)
				{
					ImportXmlNodes(nodes[i].ChildNodes);
				}
			}
		}

		/// <summary>
		/// Exports current form field data to the specified stream in the specified format.
		/// </summary>
		/// <param name="stream">A stream where form field data will be exported to.</param>
		/// <param name="format">Format in which the data will be exported to.</param>
		/// <param name="pdfFileName">Name of the PDF file the data belongs to.</param>
		public void ExportData(Stream stream, PdfFormDataFormat format, string pdfFileName)
		{
			// FDF format
			if (format == PdfFormDataFormat.FDF)
			{
				ExportFdfData(stream, pdfFileName);
			}
			
			// XFdf format
			if (format == PdfFormDataFormat.XFDF)
			{
				ExportXfdfData(stream, pdfFileName);
			}

			// XML format
			if (format == PdfFormDataFormat.XML)
			{
				ExportXmlData(stream);
			}
		}

		/// <summary>
		/// Exports current form field data to the specified stream in the FDF format.
		/// </summary>
		/// <param name="stream">A stream to where the form field data will be exported to.</param>
		private void ExportFdfData(Stream stream, string FileName)
		{
			// create FDF document to the specified stream
			// A nonzero context id, because a fresh dictionary holds 0 and would be taken as already written.
			SaveContext fdfDocument = new SaveContext(1, stream, new NoSecurityHandler(), false);
			fdfDocument.Offsets = new long[2];

			// write FDF version
			PdfTokenWriter.WriteAscii(stream, "%FDF-1.2\n");
			
			// create root dictionary
			PdfCosDictionaryContainer fdf = new PdfCosDictionaryContainer();
			// The root dictionary is written as object 1, which the trailer names as /Root.
			fdf.AssignNumber(fdfDocument, 1);
			
			// FDF data dictionary
			PdfCosDictionary fdfData = new PdfCosDictionary();
			fdf[PdfNames.FDF] = fdfData;
			
			// file name
			fdfData[PdfNames.F] = new PdfCosString(FileName);
			
			// origin document id
			PdfCosArray fileIDArray = new PdfCosArray();
			PdfCosRawToken fileID = new PdfCosRawToken(PdfStringUtils.ToHexString(document.ID));
			// The same ID goes in both slots, so original and modified IDs always match.
			fileIDArray.Add(fileID);
			fileIDArray.Add(fileID);
			
			// PdfNames.ID
			fdfData[PdfNames.ID] = fileIDArray;

			// fields
			PdfCosArray fdfFields = new PdfCosArray();
			
			fdfData[PdfNames.Fields] = fdfFields;
			
			PdfCosArray formFields = form[PdfNames.Fields] as PdfCosArray;
			
			// do fields
			if (formFields != null)
			{
				for (int i = 0; i < formFields.Length; i++)
				{
					PdfCosDictionary field = formFields[i] as PdfCosDictionary;
					
					AddFdfField(fdfFields, field);
				}
			}

			// The root is written after fdfData and fdfFields are filled.
			fdf.WriteTo(fdfDocument, 1);
			
			PdfTokenWriter.WriteAscii(stream, "trailer\n<</Root 1 0 R>>\n");

			// flush the underlying stream
			stream.Flush();
		}
		
		/// <summary>
		/// Creates special structure for form field data specified by the FDF format.
		/// </summary>
		/// <param name="array">FDF array that holds form field data structure.</param>
		/// <param name="dictionary">Form field PDF dictionary, which is parsed and written to the "array" as necessary.</param>
		private void AddFdfField(PdfCosArray array, PdfCosDictionary dictionary)
		{
			// get the dictionary object
			PdfCosObject fieldName = dictionary[PdfNames.T];
			
			// if the object is not null
			if (fieldName != null)
			{
				// create a dictionary
				PdfCosDictionary fdfDictionary = new PdfCosDictionary();
				
				// add the field name form document entry
				fdfDictionary[PdfNames.T] = fieldName;

				// this is the only hierarchical key
				PdfCosArray hierarchyKids = dictionary[PdfNames.Kids] as PdfCosArray;
				
				// if there is hierarchy child
				if (hierarchyKids != null)
				{
					// add hierarchy array
					PdfCosArray fdfHierarchyKids = new PdfCosArray();
					
					fdfDictionary[PdfNames.Kids] = fdfHierarchyKids;

					// iterate child node
					for (int i = 0; i < hierarchyKids.Length; i++)
					{
						PdfCosDictionary hierarchyChild = hierarchyKids[i] as PdfCosDictionary;
						
						AddFdfField(fdfHierarchyKids, hierarchyChild);
					}
				}
				
				if (dictionary[PdfNames.V] != null)
				{
					fdfDictionary[PdfNames.V] = dictionary[PdfNames.V];
				}

				// add field data to FDF data field
				array.Add(fdfDictionary);
			}
		}

		/// <summary>
		/// Exports current form field data to the specified stream in the XFDF format.
		/// </summary>
		/// <param name="stream">A stream to where the form field data will be exported to.</param>
		private void ExportXfdfData(Stream stream, string pdfDocumentFileName)
		{
			// create XML writer settings
			System.Xml.XmlWriterSettings xmlWriterSettings = new System.Xml.XmlWriterSettings();
			
			// set the encoding to UTF-8
			xmlWriterSettings.Encoding = System.Text.Encoding.UTF8;
			
			// create an XML writer
			System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(stream, xmlWriterSettings);
			
			// start document
			xmlWriter.WriteStartDocument();
			
			// write root element
			xmlWriter.WriteStartElement("xfdf");
			
			// add attributes to element
			xmlWriter.WriteAttributeString("xmlns", "http://ns.adobe.com/xfdf/");
			
			// write the element
			xmlWriter.WriteStartElement("f");
			
			// add an attribute
			xmlWriter.WriteAttributeString("href", pdfDocumentFileName);
			
			// end element
			xmlWriter.WriteEndElement();
			
			// component document IDs
			xmlWriter.WriteStartElement("ids");
			
			string idString = PdfStringUtils.ToHexString(document.ID);
			
			// we need to strip first and last characters
			idString = idString.Substring(1, idString.Length - 2);
			
			xmlWriter.WriteAttributeString("original", idString);
			xmlWriter.WriteAttributeString("modified", idString);
			
			// end element
			xmlWriter.WriteEndElement();
			
			// write element
			xmlWriter.WriteStartElement("fields");
			
			// write fields data
			PdfCosArray formFields = form[PdfNames.Fields] as PdfCosArray;
			
			if (formFields != null)
			{
				for (int i = 0; i < formFields.Length; i++)
				{
					PdfCosDictionary field = formFields[i] as PdfCosDictionary;
					
					WriteXfdfField(xmlWriter, field);
				}
			}
			
			// end fields element
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();

			// flush writer buffer to underlying stream
			xmlWriter.Flush();
		}

		/// <summary>
		/// Creates element for form field data specified by the XFDF format.
		/// </summary>
		/// <param name="xmlWriter">XML writer that holds form field data structure.</param>
		/// <param name="dictionary">Form field PDF dictionary, which is parsed and written to the XML writer as necessary.</param>
		private void WriteXfdfField(System.Xml.XmlWriter xmlWriter, PdfCosDictionary dictionary)
		{
			string name = dictionary.GetEntryAsString("/T", "");
			string value1 = dictionary.GetEntryAsString("/V", "");
			
			PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;

			// A node with no name but with kids still gets an element with an empty name, so its
			// kids stay nested.
			if (name != "" || kids != null)
			{
				// create field element
				xmlWriter.WriteStartElement("field");
				
				// write field name attribute
				xmlWriter.WriteAttributeString("name", name);
				
				// write field child node data
				if (kids != null)
				{
					for (int j = 0; j < kids.Length; j++)
					{
						PdfCosDictionary kid = kids[j] as PdfCosDictionary;

						// call method recursively
						WriteXfdfField(xmlWriter, kid);
					}
				}

				// write value element
				if (value1 != "")
				{
					xmlWriter.WriteStartElement("value");

					// A name value loses its leading slash and is decoded before writing.
					if (value1.StartsWith("/"))
					{
						value1 = value1.Substring(1);
						value1 = PdfLexerUtils.UnescapeName(value1);
					}

					xmlWriter.WriteString(value1);

					// end "value" element
					xmlWriter.WriteEndElement();
				}

				// end field object
				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Exports current form field data to the specified stream in the XML format.
		/// </summary>
		/// <param name="stream"></param>
		private void ExportXmlData(Stream stream)
		{
			// create XML writer settings
			System.Xml.XmlWriterSettings xmlWriterSettings = new System.Xml.XmlWriterSettings();
			
			// set the encoding to UTF-8
			xmlWriterSettings.Encoding = System.Text.Encoding.UTF8;
			
			// create an XML writer
			System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(stream, xmlWriterSettings);
			
			// start document
			xmlWriter.WriteStartDocument();
			
			// write root element
			xmlWriter.WriteStartElement("fields");

			// write field data
			PdfCosArray formFields = form[PdfNames.Fields] as PdfCosArray;
			
			if (formFields != null)
			{
				for (int i = 0; i < formFields.Length; i++)
				{
					PdfCosDictionary field = formFields[i] as PdfCosDictionary;
					
					WriteXmlField(xmlWriter, field);
				}
			}

			xmlWriter.WriteEndElement();

			xmlWriter.Flush();
		}

		/// <summary>
		/// Creates a structure of form fields stored in XML format and writes it to the specified outstream.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="dictionary"></param>
		private void WriteXmlField(System.Xml.XmlWriter xmlWriter, PdfCosDictionary dictionary)
		{
			string name = dictionary.GetEntryAsString("/T", "");
			string value1 = dictionary.GetEntryAsString("/V", "");
			
			PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;
			
			// A node without a name is skipped together with its kids in the XML export.
			if (name != "")
			{
				// XML element names cannot start with a digit, so such names go in a field element
				// with xfdf:original, which import reads back.
				if (char.IsDigit(name[0]))
				{
					// create field element
					xmlWriter.WriteStartElement("field");
					
					// write field name attribute
					xmlWriter.WriteAttributeString("xfdf:original", name);
				}
				else
				{
					xmlWriter.WriteStartElement(name);
				}
				
				// write field child node data
				if (kids != null)
				{
					for (int j = 0; j < kids.Length; j++)
					{
						PdfCosDictionary kid = kids[j] as PdfCosDictionary;

						// call method recursively
						WriteXmlField(xmlWriter, kid);
					}
				}
				
				// write value
				if (value1 != "")
				{
					if (value1.StartsWith("/"))
					{
						value1 = value1.Substring(1);
						value1 = PdfLexerUtils.UnescapeName(value1);
					}
					
					xmlWriter.WriteString(value1);
				}
				
				// end field object
				xmlWriter.WriteEndElement();
			}
		}
		
		/// <summary>
		/// Completely flattens form fields within the current document.
		/// </summary>
		/// <remarks><p>This methods flattens all form fields within the current document. Interactive features of
		/// form fields are removed along with the form data structure. Flattening form fields is useful if
		/// you want to conceal the values of the fields or restrict interactive form field capabilities.</p><p>For flattening
		/// individual form fields, use PdfForm.FlattenField(PdfField field) method.</p></remarks>
		/// <seealso cref="PdfForm.FlattenField(PdfField)"/>
		public void FlattenFields()
		{
			int i;

			for (i = 0; i < document.Pages.Count; i++)
			{
				document.Pages[i].FlattenFields();
			}
			
			Reset();
		}

		/// <summary>
		/// Flattens the specified form field within the current form.
		/// </summary>
		/// <remarks><p>This methods flattens the widget annotations of the specified form field. If the specified field does not have any
		/// widget annotations, this method has no results, as the field is not visually displayed on any page within
		/// the document.</p><p>For flattening all form fields
		/// within the current document at once, use PdfForm.FlattenFields() method.</p></remarks>
		/// <seealso cref="PdfForm.FlattenFields()"/>
		public void FlattenField(PdfField field)
		{
			// start from the last widget is because when the widget gets flattened it
			// gets removed from the field widgets collection
			for (int i = field.Widgets.Count - 1; i >= 0; i--)
			{
				field.Widgets[i].Flatten();
			}
		}
	}
}
