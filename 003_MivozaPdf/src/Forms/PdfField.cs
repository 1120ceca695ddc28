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
		private PdfCosDictionary activeContainer;
		private PdfCosDictionary node;
		protected bool updateInProgress;
		private PdfForm pathID;
		private PdfFieldWidgetCollection previousAddress;
		private PdfFieldType previousReason;
		protected string name;
		protected object value;
		protected object defaultValue;
		private PdfJavaScriptAction lockInstance;
		private PdfJavaScriptAction addressCount;
		private PdfJavaScriptAction firstData;
		private PdfJavaScriptAction fontList;
		#endregion
		#region INTERNAL CONSTRUCTORS
		/// <summary>
		/// The name is stored as given here without validation; derived constructors call
		/// ValidateName themselves.
		/// </summary>
		internal PdfField(string activeContainer)
		{

			name = activeContainer;

			previousAddress = new PdfFieldWidgetCollection(this);

			previousReason = PdfFieldType.Unknown;

			this.activeContainer = new PdfCosDictionaryContainer();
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
			get { return ClearBuilder; }
			set { ClearBuilder = value; }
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
			get { return activeContainer; }
			set
			{
				// Setting the dictionary recomputes the fully qualified name and reloads the
				// script actions, so attach a new dictionary only through this setter.
				activeContainer = value;

				string fieldName = "";

				PdfCosDictionary node = activeContainer;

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

		internal PdfCosDictionary ClearBuilder
		{
			get { return node; }
			set { node = value; }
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

				result.Add(activeContainer);

				PdfCosDictionary node = activeContainer;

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
				return activeContainer.GetEntryAsInt(PdfNames.Ff.Value, 0);
			}
			set
			{
				activeContainer[PdfNames.Ff] = new PdfCosNumber(value);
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
				return pathID;
			}
			internal set
			{
				pathID = value;
			}
		}

		/// <summary>
		/// Gets collection of form field widgets for this form field.
		/// </summary>
		public PdfFieldWidgetCollection Widgets
		{
			get { return previousAddress; }
		}

		/// <summary>
		/// Gets the type of this PDF form field.
		/// </summary>
		public PdfFieldType Type
		{
			get { return previousReason; }
			internal set { previousReason = value; }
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
				node = FormFieldHelper.SplitQualifiedName(activeContainer);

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
				return activeContainer.GetEntryAsString(PdfNames.TU.Value, null);
			}

			set
			{
				// A null value removes the TU entry instead of writing an empty string.
				if (value != AlternateName)
				{
					if (value != null)
						activeContainer[PdfNames.TU] = new PdfCosString(value);
					else
						activeContainer[PdfNames.TU] = null;
				}
			}
		}

		public string MappingName
		{
			get
			{
				return activeContainer.GetEntryAsString(PdfNames.TM.Value, null);
			}

			set
			{
				if (value != MappingName)
				{
					if (value != null)
						activeContainer[PdfNames.TM] = new PdfCosString(value);
					else
						activeContainer[PdfNames.TM] = null;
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
				return lockInstance;
			}

			set
			{
				lockInstance = value;
				SetAction("/K", lockInstance);
			}
		}

		/// <summary>
		/// Gets or sets format javascript action of form field. This action is performed before the field is formatted to display its value.
		/// </summary>
		public PdfJavaScriptAction FormatAction
		{
			get
			{
				return addressCount;
			}

			set
			{
				addressCount = value;
				SetAction("/F", addressCount);
			}
		}

		/// <summary>
		/// Gets or sets validation javascript action of form field. This action is performed when the field value has changed.
		/// </summary>
		public PdfJavaScriptAction ValidateAction
		{
			get
			{
				return firstData;
			}

			set
			{
				firstData = value;
				SetAction("/V", firstData);
			}
		}

		/// <summary>
		/// Gets or sets calculation javascript action of form field. This action is performed when any field value has changed.
		/// </summary>
		public PdfJavaScriptAction CalculateAction
		{
			get
			{
				return fontList;
			}

			set
			{
				fontList = value;
				SetAction("/C", fontList);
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
			return activeContainer.GetEntryAsString(PdfNames.V.Value, "");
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

				activeContainer[PdfNames.V] = new PdfCosString(newValue);
			}
		}

		/// <summary>
		/// Gets value of form default field value. Normal form field default value is saved and returned as <see cref="System.String"/> object. 
		/// The value is set as an attribute of form field dictionary object.
		/// </summary>
		/// <returns>Associated default value with this field.</returns>
		protected virtual object GetFieldDefaultValue()
		{
			return activeContainer.GetEntryAsString(PdfNames.DV.Value, "");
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

				activeContainer[PdfNames.DV] = new PdfCosString(newValue);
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
			if (activeContainer.GetEntryAsString(PdfNames.Subtype.Value, "") == "/Widget")
			{
				int index = -1;

				// Remember the widget's place in the page's annotation list before replacing its
				// dictionary, so the new one can go into the same slot of the Annots array.
				if (previousAddress[0].Page != null && previousAddress[0].Page.Annotations != null)
					index = previousAddress[0].Page.Annotations.IndexOf(previousAddress[0]);

				PdfCosDictionary annot = FormFieldHelper.SeparateWidget(activeContainer);

				if (annot != null)
				{
					previousAddress[0].AttachOutline = annot;

					if (index != -1)
					{
						PdfCosArray annots = previousAddress[0].Page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray;

						annots[index] = annot;
					}
				}
			}
		}

		/// <summary>
		/// Validates form name.
		/// </summary>
		/// <param name="activeContainer"> name to validate.</param>
		internal void ValidateName(string activeContainer)
		{
			// The exception reports "name" as the parameter, matching the public Name setter that
			// calls this.
			if (string.IsNullOrEmpty(activeContainer))
				throw new ArgumentNullException("name", "Name cannot be null or empty.");

			// Each dot separated part must contain a non-blank character, so "a..b", ".a" and "a.
			// .b" are rejected.
			foreach (string part in activeContainer.Split('.'))
			{
				if (part.Trim() == "")
					throw new ArgumentException("Invalid field name \"" + activeContainer + "\". Empty string is not allowed between dots (.)", "name");
			}
		}

		/// <summary>
		/// Builds form field widgets collection.
		/// </summary>
		internal void BuildWidgets()
		{
			string subtype = activeContainer.GetEntryAsString(PdfNames.Subtype.Value, "");

			// A field whose dictionary carries Subtype Widget is its own single widget; its Kids
			// are not scanned.
			if (subtype == "/Widget")
			{
				PdfFieldWidget widget = CreateWidget(activeContainer);

				previousAddress.Add(widget);

				return;
			}

			PdfCosArray kids = activeContainer[PdfNames.Kids] as PdfCosArray;

			if (kids != null)
			{
				for (int i = 0; i < kids.Length; i++)
				{
					// Each kid is taken as a widget. A kid that is not a dictionary is passed on
					// as null.
					PdfCosDictionary node = kids[i] as PdfCosDictionary;

					PdfFieldWidget widget = CreateWidget(node);

					previousAddress.Add(widget);
				}
			}
		}

		private PdfFieldWidget CreateWidget(PdfCosDictionary activeContainer)
		{
			PdfFieldWidget result = null;

			// Type must be assigned before widgets are built, because it chooses the widget class;
			// a type with no case here yields null, which is still added.
			switch (previousReason)
			{
				case PdfFieldType.TextBox:
					result = new PdfTextBoxWidget(activeContainer);

					break;
				case PdfFieldType.PushButton:
					result = new PdfPushButtonWidget(activeContainer);

					break;
				case PdfFieldType.CheckBox:
					result = new PdfCheckBoxWidget(activeContainer);

					break;
				case PdfFieldType.RadioButton:
					result = new PdfRadioButtonWidget(activeContainer);

					break;
				case PdfFieldType.ComboBox:
					result = new PdfComboBoxWidget(activeContainer);

					break;
				case PdfFieldType.ListBox:
					result = new PdfListBoxWidget(activeContainer);

					break;
				case PdfFieldType.Signature:
					result = new PdfSignatureWidget(activeContainer);

					break;
				case PdfFieldType.Unknown:
					result = new PdfFieldWidget(activeContainer);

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
					fontList = new PdfJavaScriptAction(cAction);

				PdfCosDictionary fAction = actions[PdfNames.F] as PdfCosDictionary;

				if (fAction != null)
					addressCount = new PdfJavaScriptAction(fAction);

				PdfCosDictionary vAction = actions[PdfNames.V] as PdfCosDictionary;

				if (vAction != null)
					firstData = new PdfJavaScriptAction(vAction);

				PdfCosDictionary kAction = actions[PdfNames.K] as PdfCosDictionary;

				if (kAction != null)
					lockInstance = new PdfJavaScriptAction(kAction);
			}
		}

		private void SetAction(string activeContainer, PdfAction node)
		{
			// A non-null action creates AA when needed and stores the action under the given key.
			if (node != null)
			{
				PdfCosDictionary actions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;

				if (actions == null)
				{
					actions = new PdfCosDictionary();
					FieldDictionary[PdfNames.AA] = actions;
				}

				actions[activeContainer] = node.CosAction;
			}
			else
			{
				PdfCosDictionary actions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;

				if (actions != null)
				{
					actions[activeContainer] = null;

					// An AA dictionary left empty is removed so no empty entry stays in the field.
					if (actions.Count == 0)
						FieldDictionary[PdfNames.AA] = null;
				}
			}
		}

		internal virtual void TogglePlugin(FdfField activeContainer)
		{
			// long.MaxValue marks an unset mask. Flags from FieldFlags take priority and end
			// processing; otherwise the SetFieldFlags flags apply, and ClearFieldFlags can override them.
			if (activeContainer.FieldFlags != long.MaxValue)
			{
				ReadOnly = ((activeContainer.FieldFlags & 1) == 1);
				Required = ((activeContainer.FieldFlags & 2) == 2);
				// Here a set bit 4 turns Export on, the opposite of the Ff no-export bit.
				Export = ((activeContainer.FieldFlags & 4) == 4);

				return;
			}
			else
			{
				if (activeContainer.SetFieldFlags != long.MaxValue)
				{
					ReadOnly = ((activeContainer.SetFieldFlags & 1) == 1);
					Required = ((activeContainer.SetFieldFlags & 2) == 2);
					Export = ((activeContainer.SetFieldFlags & 4) == 4);
				}
			}

			if (activeContainer.ClearFieldFlags != long.MaxValue)
			{
				// ClearFieldFlags bits are inverted: a set bit clears the matching property.
				ReadOnly = !((activeContainer.ClearFieldFlags & 1) == 1);
				Required = !((activeContainer.ClearFieldFlags & 2) == 2);
				Export = !((activeContainer.ClearFieldFlags & 4) == 4);
			}
		}

		internal virtual void HideWindow(FormFieldValueNode activeContainer)
		{
			Value = activeContainer.Value;
		}

		internal virtual void ReduceStub(string activeContainer)
		{
			Value = activeContainer;
		}
		#endregion
	}
}
