using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents PDF field. This is a base class for all PDF form field classes. This class do not provide 
	/// any appearance descriptions.
	/// </summary>
	public class PdfField
	{
		#region PRIVATE VARIABLES
		private PdfCosDictionary fieldDictionary;
		private PdfCosDictionary hierarchyRoot;
		protected bool updateInProgress;
		private PdfForm form;
		private PdfFieldWidgetCollection widgets;
		private PdfFieldType fieldType;
		protected string name;
		protected object value;
		protected object defaultValue;
		private PdfJavaScriptAction keystrokeAction;
		private PdfJavaScriptAction formatAction;
		private PdfJavaScriptAction validateAction;
		private PdfJavaScriptAction calculateAction;
		#endregion
		#region INTERNAL CONSTRUCTORS
		/// <summary>
		/// The name is stored as given here without validation; derived constructors call
		/// ValidateName themselves.
		/// </summary>
		internal PdfField(string fieldName)
		{

			name = fieldName;

			widgets = new PdfFieldWidgetCollection(this);

			fieldType = PdfFieldType.Unknown;

			this.fieldDictionary = new PdfCosDictionaryContainer();
		}
		#endregion
		#region INTERNAL PROPERTIES

		internal PdfCosDictionary Core
		{
			get { return FieldDictionary; }
			set { FieldDictionary = value; }
		}

		internal int Configuration
		{
			get { return FieldFlags; }
			set { FieldFlags = value; }
		}

		internal PdfCosDictionary MergeResource
		{
			get { return HierarchyRoot; }
			set { HierarchyRoot = value; }
		}

		internal void AttachWidgets()
		{
			BuildWidgets();
		}

		internal void InitializeExtension(string name)
		{
			ValidateName(name);
		}

		internal PdfCosDictionary FieldDictionary
		{
			get { return fieldDictionary; }
			set
			{
				// Setting the dictionary recomputes the fully qualified name and reloads the
				// script actions, so attach a new dictionary only through this setter.
				fieldDictionary = value;

				string fieldName = "";

				PdfCosDictionary node = fieldDictionary;

				bool firstPass = true;

				// Walks up the Parent chain and prepends each partial T name, so a kid "b" under
				// parent "a" yields "a.b".
				while (true)
				{
					string partialName = node.GetEntryAsString(PdfNames.T.Value, "");

					// The starting node is always taken even with an empty T, but an ancestor with
					// no T ends the walk and its own ancestors are not added to the name.
					if (partialName == "" && firstPass == false)
						break;

					if (fieldName != "")
						fieldName = partialName + "." + fieldName;
					else
						fieldName = partialName;

					PdfCosDictionary parent = node[PdfNames.Parent] as PdfCosDictionary;

					firstPass = false;

					if (parent == null)
						break;

					node = parent;
				}

				name = fieldName;

				LoadActions();
			}
		}

		internal PdfCosDictionary HierarchyRoot
		{
			get { return hierarchyRoot; }
			set { hierarchyRoot = value; }
		}

		/// <summary>
		/// Returns the chain from the topmost ancestor below the first node holding a Fields array
		/// down to this field's dictionary, top first.
		/// </summary>
		internal List<PdfCosDictionary> DictionaryChain
		{
			get
			{
				List<PdfCosDictionary> result = new List<PdfCosDictionary>();

				result.Add(fieldDictionary);

				PdfCosDictionary node = fieldDictionary;

				while (true)
				{
					PdfCosDictionary parent = node[PdfNames.Parent] as PdfCosDictionary;

					if (parent == null)
						break;

					node = parent;

					PdfCosArray fields = node[PdfNames.Fields] as PdfCosArray;

					// A node holding a Fields array is treated as the form root, so it and
					// everything above it are left out.
					if (fields != null)
						break;

					result.Insert(0, node);
				}

				return result;
			}
		}

		internal int FieldFlags
		{
			get
			{
				// Field flags live in the Ff entry; a missing entry reads as 0, meaning no flags
				// set.
				return fieldDictionary.GetEntryAsInt(PdfNames.Ff.Value, 0);
			}
			set
			{
				fieldDictionary[PdfNames.Ff] = new PdfCosNumber(value);
			}
		}

		internal bool UpdateInProgress
		{
			get
			{
				return updateInProgress;
			}
			set
			{
				updateInProgress = value;
			}
		}
		#endregion
		#region PUBLIC PROPERTIES

		/// <summary>
		/// Gets form that contains this form field.
		/// </summary>
		public PdfForm Form
		{
			get
			{
				return form;
			}
			internal set
			{
				form = value;
			}
		}

		/// <summary>
		/// Gets collection of form field widgets for this form field.
		/// </summary>
		public PdfFieldWidgetCollection Widgets
		{
			get { return widgets; }
		}

		/// <summary>
		/// Gets the type of this PDF form field.
		/// </summary>
		public PdfFieldType Type
		{
			get { return fieldType; }
			internal set { fieldType = value; }
		}

		/// <summary>
		/// Gets or sets name of this PDF form field. 
		/// If form contains another form field with same name its value will be set for all form	fields with the same name.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				// Validate before anything is changed so a bad name leaves the field and form
				// untouched.
				ValidateName(value);

				if (Form != null)
				{
					// When another field already has the new name, this field is first removed
					// from the form's collection and from every page's collection.
					if (Form.Fields[value] != null)
					{
						Form.Fields.RemoveDirect(this);

						for (int i = 0; i < Form.Document.Pages.Count; i++)
							Form.Document.Pages[i].Fields.RemoveDirect(this);
					}

					// Form bookkeeping must run before T changes so it still sees the old name.
					Form.RemoveFromHierarchy(this);
				}

				FieldDictionary[PdfNames.T] = new PdfCosString(value);

				// The derived node is rebuilt from the dictionary after T changes so it reflects
				// the new name.
				hierarchyRoot = FormFieldHelper.SplitQualifiedName(fieldDictionary);

				if (Form != null)
					Form.AddToHierarchy(this, value);

				// The cached name is updated last, after the form has been told the new name.
				name = value;
			}
		}

		/// <summary>
		/// Gets or sets value of form field. If value is not overridden in derived type form field value is saved 
		/// and returned as <see cref="System.String"/> object. The value is set as an attribute 
		/// of form field dictionary object.
		/// </summary>
		public object Value
		{
			get
			{
				return GetFieldValue();
			}

			set
			{
				SetFieldValue(value);
			}
		}

		/// <summary>
		/// Gets or sets default value of this form field. If default value is not overridden in derived type form field value is saved 
		/// and returned as <see cref="System.String"/> object. The value is set as an attribute 
		/// of form field dictionary object.
		/// </summary>
		public object DefaultValue
		{
			get
			{
				return GetFieldDefaultValue();
			}

			set
			{
				SetFieldDefaultValue(value);
			}
		}

		/// <summary>
		/// Gets or sets alternate name of form field. 
		/// </summary>
		public virtual string AlternateName
		{
			get
			{
				return fieldDictionary.GetEntryAsString(PdfNames.TU.Value, null);
			}

			set
			{
				// A null value removes the TU entry instead of writing an empty string.
				if (value != AlternateName)
				{
					if (value != null)
						fieldDictionary[PdfNames.TU] = new PdfCosString(value);
					else
						fieldDictionary[PdfNames.TU] = null;
				}
			}
		}

		public string MappingName
		{
			get
			{
				return fieldDictionary.GetEntryAsString(PdfNames.TM.Value, null);
			}

			set
			{
				if (value != MappingName)
				{
					if (value != null)
						fieldDictionary[PdfNames.TM] = new PdfCosString(value);
					else
						fieldDictionary[PdfNames.TM] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether the user is prevented from changing the form field. 
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				int value = FieldFlags;

				// Ff bit 1 (value 1) is the read-only flag.
				return ((value & 1) == 1);
			}

			set
			{
				int temp = FieldFlags;

				if (value)
					temp |= 1; // set flag
				else
					temp &= ~(1); // clear flag

				FieldFlags = temp;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether form field must not be left blank when submitting a form. 
		/// </summary>
		public bool Required
		{
			get
			{
				int value = FieldFlags;

				// Ff bit 2 (value 2) is the required flag.
				return ((value & 2) == 2);
			}

			set
			{
				int temp = FieldFlags;

				if (value)
					temp |= 2; // set flag
				else
					temp &= ~(2); // clear flag

				FieldFlags = temp;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether form field data should be exported when submitting a form. 
		/// </summary>
		public bool Export
		{
			get
			{
				int value = FieldFlags;

				// Ff bit 3 (value 4) means no export, so Export is true when the bit is clear.
				return ((value & 4) != 4);
			}

			set
			{
				int temp = FieldFlags;

				if (value)
					temp &= ~(4);  // clear flag
				else
					temp |= 4; // set flag

				FieldFlags = temp;
			}
		}

		/// <summary>
		/// Gets or sets keypress javascript action of form field. This action is performed when user completes keyboard 
		/// inputs in form field editor, including keystrokes, cutting, copying, or pasting operations. 
		/// </summary>
		public PdfJavaScriptAction KeyPressAction
		{
			get
			{
				return keystrokeAction;
			}

			set
			{
				keystrokeAction = value;
				SetAction("/K", keystrokeAction);
			}
		}

		/// <summary>
		/// Gets or sets format javascript action of form field. This action is performed before the field is formatted to display its value.
		/// </summary>
		public PdfJavaScriptAction FormatAction
		{
			get
			{
				return formatAction;
			}

			set
			{
				formatAction = value;
				SetAction("/F", formatAction);
			}
		}

		/// <summary>
		/// Gets or sets validation javascript action of form field. This action is performed when the field value has changed.
		/// </summary>
		public PdfJavaScriptAction ValidateAction
		{
			get
			{
				return validateAction;
			}

			set
			{
				validateAction = value;
				SetAction("/V", validateAction);
			}
		}

		/// <summary>
		/// Gets or sets calculation javascript action of form field. This action is performed when any field value has changed.
		/// </summary>
		public PdfJavaScriptAction CalculateAction
		{
			get
			{
				return calculateAction;
			}

			set
			{
				calculateAction = value;
				SetAction("/C", calculateAction);
			}
		}
		#endregion
		#region PRIVATE METHODS
		/// <summary>
		/// Gets value of form field. Normal form field value is saved and returned as <see cref="System.String"/> object. 
		/// The value is set as an attribute of form field dictionary object.
		/// </summary>
		/// <returns>Associated value with this field.</returns>
		protected virtual object GetFieldValue()
		{
			return fieldDictionary.GetEntryAsString(PdfNames.V.Value, "");
		}

		/// <summary>
		/// Sets a value to form field. Normal form field value is saved 
		/// and returned as <see cref="System.String"/> object. The value is set as an attribute 
		/// of form field dictionary object.
		/// </summary>
		/// <param name="value">An associated value to form field.</param>
		protected virtual void SetFieldValue(object value)
		{
			// This compares references because both sides are typed object, so equal strings held
			// in separate instances still cause a write.
			if (value != Value)
			{
				// Null is stored as an empty string, never removed, so the V entry always stays
				// present afterwards.
				string newValue = (value != null) ? value.ToString() : "";

				fieldDictionary[PdfNames.V] = new PdfCosString(newValue);
			}
		}

		/// <summary>
		/// Gets value of form default field value. Normal form field default value is saved and returned as <see cref="System.String"/> object. 
		/// The value is set as an attribute of form field dictionary object.
		/// </summary>
		/// <returns>Associated default value with this field.</returns>
		protected virtual object GetFieldDefaultValue()
		{
			return fieldDictionary.GetEntryAsString(PdfNames.DV.Value, "");
		}

		/// <summary>
		/// Sets a value to form default value field. Normal form field value is saved 
		/// and returned as <see cref="System.String"/> object. The value is set as an attribute 
		/// of form field dictionary object.
		/// </summary>
		/// <param name="value">An associated default value to form field.</param>
		protected virtual void SetFieldDefaultValue(object value)
		{
			if (value != DefaultValue)
			{
				string newValue = (value != null) ? value.ToString() : "";

				fieldDictionary[PdfNames.DV] = new PdfCosString(newValue);
			}
		}
		#endregion
		#region INTERNAL METHODS
		/// <summary>
		/// Calculates and create appearance streams if there where changes in form field widgets that affects visualization
		/// </summary>
		protected internal virtual void CreateAppearance()
		{

		}

		/// <summary>
		/// Updates the widget annotation of a field whose dictionary is also a widget.
		/// </summary>
		internal void UpdateMergedWidget()
		{
			// Only a field whose dictionary is also its widget is handled; such a field has
			// exactly one widget at index 0.
			if (fieldDictionary.GetEntryAsString(PdfNames.Subtype.Value, "") == "/Widget")
			{
				int index = -1;

				// Remember the widget's place in the page's annotation list before replacing its
				// dictionary, so the new one can go into the same slot of the Annots array.
				if (widgets[0].Page != null && widgets[0].Page.Annotations != null)
					index = widgets[0].Page.Annotations.IndexOf(widgets[0]);

				PdfCosDictionary annot = FormFieldHelper.SeparateWidget(fieldDictionary);

				if (annot != null)
				{
					widgets[0].AttachOutline = annot;

					if (index != -1)
					{
						PdfCosArray annots = widgets[0].Page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;

						annots[index] = annot;
					}
				}
			}
		}

		/// <summary>
		/// Validates form name.
		/// </summary>
		/// <param name="name"> name to validate.</param>
		internal void ValidateName(string name)
		{
			// The exception reports "name" as the parameter, matching the public Name setter that
			// calls this.
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", "Name cannot be null or empty.");

			// Each dot separated part must contain a non-blank character, so "a..b", ".a" and "a.
			// .b" are rejected.
			foreach (string part in name.Split('.'))
			{
				if (part.Trim() == "")
					throw new ArgumentException("Invalid field name \"" + name + "\". Empty string is not allowed between dots (.)", "name");
			}
		}

		/// <summary>
		/// Builds form field widgets collection.
		/// </summary>
		internal void BuildWidgets()
		{
			string subtype = fieldDictionary.GetEntryAsString(PdfNames.Subtype.Value, "");

			// A field whose dictionary carries Subtype Widget is its own single widget; its Kids
			// are not scanned.
			if (subtype == "/Widget")
			{
				PdfFieldWidget widget = CreateWidget(fieldDictionary);

				widgets.Add(widget);

				return;
			}

			PdfCosArray kids = fieldDictionary[PdfNames.Kids] as PdfCosArray;

			if (kids != null)
			{
				for (int i = 0; i < kids.Length; i++)
				{
					// Each kid is taken as a widget. A kid that is not a dictionary is passed on
					// as null.
					PdfCosDictionary node = kids[i] as PdfCosDictionary;

					PdfFieldWidget widget = CreateWidget(node);

					widgets.Add(widget);
				}
			}
		}

		private PdfFieldWidget CreateWidget(PdfCosDictionary widgetDictionary)
		{
			PdfFieldWidget result = null;

			// Type must be assigned before widgets are built, because it chooses the widget class;
			// a type with no case here yields null, which is still added.
			switch (fieldType)
			{
				case PdfFieldType.TextBox:
					result = new PdfTextBoxWidget(widgetDictionary);

					break;
				case PdfFieldType.PushButton:
					result = new PdfPushButtonWidget(widgetDictionary);

					break;
				case PdfFieldType.CheckBox:
					result = new PdfCheckBoxWidget(widgetDictionary);

					break;
				case PdfFieldType.RadioButton:
					result = new PdfRadioButtonWidget(widgetDictionary);

					break;
				case PdfFieldType.ComboBox:
					result = new PdfComboBoxWidget(widgetDictionary);

					break;
				case PdfFieldType.ListBox:
					result = new PdfListBoxWidget(widgetDictionary);

					break;
				case PdfFieldType.Signature:
					result = new PdfSignatureWidget(widgetDictionary);

					break;
				case PdfFieldType.Unknown:
					result = new PdfFieldWidget(widgetDictionary);

					break;
			}

			return result;
		}

		/// <summary>
		/// Loads existing script actions from the AA dictionary; actions absent there keep whatever
		/// value they already had.
		/// </summary>
		private void LoadActions()
		{
			PdfCosDictionary actions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;

			if (actions != null)
			{
				PdfCosDictionary cAction = actions[PdfNames.C] as PdfCosDictionary;

				if (cAction != null)
					calculateAction = new PdfJavaScriptAction(cAction);

				PdfCosDictionary fAction = actions[PdfNames.F] as PdfCosDictionary;

				if (fAction != null)
					formatAction = new PdfJavaScriptAction(fAction);

				PdfCosDictionary vAction = actions[PdfNames.V] as PdfCosDictionary;

				if (vAction != null)
					validateAction = new PdfJavaScriptAction(vAction);

				PdfCosDictionary kAction = actions[PdfNames.K] as PdfCosDictionary;

				if (kAction != null)
					keystrokeAction = new PdfJavaScriptAction(kAction);
			}
		}

		private void SetAction(string actionKey, PdfAction action)
		{
			// A non-null action creates AA when needed and stores the action under the given key.
			if (action != null)
			{
				PdfCosDictionary actions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;

				if (actions == null)
				{
					actions = new PdfCosDictionary();
					FieldDictionary[PdfNames.AA] = actions;
				}

				actions[actionKey] = action.CosAction;
			}
			else
			{
				PdfCosDictionary actions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;

				if (actions != null)
				{
					actions[actionKey] = null;

					// An AA dictionary left empty is removed so no empty entry stays in the field.
					if (actions.Count == 0)
						FieldDictionary[PdfNames.AA] = null;
				}
			}
		}

		internal virtual void ImportFdfField(FdfField fdfField)
		{
			// long.MaxValue marks an unset mask. Flags from FieldFlags take priority and end
			// processing; otherwise the SetFieldFlags flags apply, and ClearFieldFlags can override them.
			if (fdfField.FieldFlags != long.MaxValue)
			{
				ReadOnly = ((fdfField.FieldFlags & 1) == 1);
				Required = ((fdfField.FieldFlags & 2) == 2);
				// Bit 4 is the Ff no-export bit, so Export is on when it is clear.
				Export = ((fdfField.FieldFlags & 4) != 4);

				return;
			}
			else
			{
				if (fdfField.SetFieldFlags != long.MaxValue)
				{
					ReadOnly = ((fdfField.SetFieldFlags & 1) == 1);
					Required = ((fdfField.SetFieldFlags & 2) == 2);
					Export = ((fdfField.SetFieldFlags & 4) != 4);
				}
			}

			if (fdfField.ClearFieldFlags != long.MaxValue)
			{
				// A bit present in the clear mask clears its flag; absent bits leave it unchanged.
				if ((fdfField.ClearFieldFlags & 1) == 1)
					ReadOnly = false;
				if ((fdfField.ClearFieldFlags & 2) == 2)
					Required = false;
				// Clearing the no-export bit turns Export on.
				if ((fdfField.ClearFieldFlags & 4) == 4)
					Export = true;
			}
		}

		internal virtual void ImportXfdfField(FormFieldValueNode xfdfField)
		{
			Value = xfdfField.Value;
		}

		internal virtual void ImportXmlValue(string value)
		{
			Value = value;
		}
		#endregion
	}
}
