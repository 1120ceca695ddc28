/*
 * Holds the ordered elements of a PDF array along with a modified flag that the save code can
 * query. Every mutator sets the array's own flag. The IsModified getter also looks inside nested
 * dictionaries and arrays, and SetModified pushes a value down that same tree. Typed getters read
 * an element by index and return 0, false or null when it is not of the wanted kind. WriteTo
 * writes containers as references by object number and every other element inline, and ToString
 * follows the same layout for display.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Globalization;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    [CLSCompliant(false)]
    public class PdfCosArray : PdfCosObject
    {
        // indicates if array was modified.
        private bool isModified;

        //internal container for array elements.
        private List<PdfCosObject> items;

        public PdfCosArray()
            : this(new List<PdfCosObject>())
        {
        }

        /// <summary>
        /// Stores the given list itself rather than a copy, so later changes to that list show
        /// through this array. A new array always starts out modified.
        /// </summary>
        internal PdfCosArray(List<PdfCosObject> items)
        {
            if (items == null) throw new ArgumentNullException("Items cannot be null");
            this.items = items;
            this.isModified = true;

            this.objectType = PdfCosObjectType.Array;
        }

        /// <summary>
        /// Each double becomes a PdfCosNumber in order; for example, (0, 0, 612, 792) gives a
        /// four-element array of numbers.
        /// </summary>
        internal PdfCosArray(params double[] items)
            : this()
        {
            if (items == null) throw new ArgumentNullException("Items cannot be null");

            for (int i = 0; i < items.Length; ++i)
            {
                this.items.Add(new PdfCosNumber(items[i]));
            }

        }

        /// <summary>
        /// Each int is widened to double for PdfCosNumber, so { 1, 2 } stores the numbers 1 and 2.
        /// </summary>
        internal PdfCosArray(int[] items)
            : this()
        {
            if (items == null) throw new ArgumentNullException("Items cannot be null");

            for (int i = 0; i < items.Length; ++i)
            {
                this.items.Add(new PdfCosNumber(items[i]));
            }
        }

        /// <summary>
        /// Reads true when this array's own flag is set, or when any nested dictionary or array
        /// reports itself modified, searched depth first; other element kinds never count. The
        /// setter touches only this array's flag, so assigning false can still leave the getter
        /// returning true while a child is modified.
        /// </summary>
        internal bool IsModified
        {
            [DebuggerStepThrough()]
            get
            {
                if (isModified)
                {
                    return isModified;
                }

                for (int i = 0; i < items.Count; ++i)
                {
                    PdfCosDictionary dictionary = items[i] as PdfCosDictionary;
                    if (dictionary != null && dictionary.Type == PdfCosObjectType.Dictionary)
                    {
                        if (dictionary.IsModified)
                        {
                            return dictionary.IsModified;
                        }
                    }
                    else
                    {
                        PdfCosArray nodeResource = items[i] as PdfCosArray;
                        if (nodeResource != null)
                        {
                            if (nodeResource.IsModified)
                            {
                                return nodeResource.IsModified;
                            }
                        }
                    }
                }

                return false;
            }
            [DebuggerStepThrough()]
            set
            {
                isModified = value;
            }
        }

        /// <summary>
        /// Unlike the IsModified setter, this writes the value into this array and recursively into
        /// every nested dictionary and array, so SetModified(false) makes the whole subtree read as
        /// unmodified.
        /// </summary>
        internal void SetModified(bool value)
        {
            isModified = value;

            for (int i = 0; i < items.Count; ++i)
            {
                PdfCosDictionary dictionary = items[i] as PdfCosDictionary;
                if (dictionary != null)
                {
                    dictionary.SetModified(value);
                }
                else
                {
                    PdfCosArray array = items[i] as PdfCosArray;
                    if (array != null)
                    {
                        array.SetModified(value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the length of the array.
        /// </summary>
        public int Length
        {
            [DebuggerStepThrough()]
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// A valid index runs from 0 to Length - 1, and anything outside throws
        /// ArgumentOutOfRangeException for both get and set. A set marks only this array as
        /// modified.
        /// </summary>
        public PdfCosObject this[int index]
        {
            [DebuggerStepThrough()]
            get
            {
                if (index < 0 || index >= items.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return items[index];
            }
            [DebuggerStepThrough()]
            set
            {
                if (index < 0 || index >= items.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                items[index] = value;
                isModified = true;
            }
        }

        /// <summary>
        /// Add item to the array.
        /// </summary>
        public void Add(PdfCosObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "item cannot be null.");
            }

            items.Add(item);
            isModified = true;
        }

        /// <summary>
        /// Insert item into the array.
        ///</summary>
        public void Insert(int index, PdfCosObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "item cannot be null.");
            }

            // List.Insert accepts an index equal to Length, which appends, and throws
            // ArgumentOutOfRangeException for any index outside 0 to Length.
            items.Insert(index, item);
            isModified = true;
        }

        //Removes all items from the array.
        public void Clear()
        {
            // This marks the array modified, like the other mutators.
            items.Clear();
            isModified = true;
        }

        //Removes the item at the given index from the array.
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            items.RemoveAt(index);
            isModified = true;
        }

        /// <summary>
        /// Removes the first element equal to obj, using List.Remove; the modified flag is set
        /// whether or not a match was found.
        /// </summary>
        public void Remove(PdfCosObject obj)
        {
            items.Remove(obj);
            isModified = true;
        }

        /// <summary>
        /// Returns -1 when obj is absent. Matching uses the element's Equals, so two distinct
        /// PdfCosNumber objects holding the same value count as equal.
        /// </summary>
        public int IndexOf(PdfCosObject obj)
        {
            return items.IndexOf(obj);
        }

        //returns item at index.
        internal PdfCosObject GetElement(int index)
        {
            // This range check is shared by the typed getters below, so each of them throws
            // ArgumentOutOfRangeException for a bad index instead of returning its fallback value.
            if (index < 0 || index >= items.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return items[index];
        }

        /// <summary>
        /// A non-number element, including a null slot, gives 0 rather than an error.
        /// </summary>
        public double GetElementAsNumber(int index)
        {
            PdfCosNumber number = GetElement(index) as PdfCosNumber;
            if (number == null)
            {
                return 0;
            }

            return number.Value;
        }

        /// <summary>
        /// The cast truncates toward zero, so 3.9 gives 3 and -3.9 gives -3; a non-number gives 0.
        /// </summary>
        internal int GetElementAsInt(int index)
        {
            PdfCosNumber number = GetElement(index) as PdfCosNumber;
            if (number == null)
            {
                return 0;
            }

            return (int)number.Value;
        }

        /// <summary>
        /// Uses the element's own ToString, so a name yields its text with the leading slash and a
        /// number its formatted value. The result is null only when the slot holds null.
        /// </summary>
        public string GetElementAsString(int index)
        {
            PdfCosObject element = this.GetElement(index);
            if (element != null)
            {
                return element.ToString();
            }
            return null;
        }

        /// <summary>
        /// Any element that is not a PdfCosBoolean reads as false.
        /// </summary>
        public bool GetElementAsBool(int index)
        {
            PdfCosBoolean boolean = GetElement(index) as PdfCosBoolean;
            if (boolean == null)
            {
                return false;
            }

            return boolean.Value;
        }

        //Converts array contents to the array of integers.
        internal int[] ConnectNode()
        {
            // Casts each element's value to int with truncation; for example, [1.8 2] gives { 1, 2
            // }.
            int[] result = new int[items.Count];

            for (int i = 0; i < result.Length; ++i)
            {
                PdfCosNumber number = items[i] as PdfCosNumber;
                result[i] = (int)number.Value;
            }

            return result;
        }

        /// <summary>
        /// Copies each number's value into a double array of the same length, and a slot holding
        /// any other kind of object stays 0. For example, [1 /A 3] gives { 1, 0, 3 }.
        /// </summary>
        internal double[] LoadIcon()
        {
            double[] result = new double[items.Count];

            for (int i = 0; i < result.Length; ++i)
            {
                PdfCosNumber number = items[i] as PdfCosNumber;
                if (number != null)
                {
                    result[i] = number.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// This method and the next three are aliases that all return LoadIcon's result.
        /// </summary>
        internal double[] ToDoubleArray() { return LoadIcon(); }

        internal double[] ToNumberArray() { return LoadIcon(); }

        internal double[] ToArrayOfDouble() { return LoadIcon(); }

        internal double[] ToArray() { return LoadIcon(); }

        internal int[] ToIntArray() { return ConnectNode(); }

        /// <summary>
        /// Alias of IsModified, with the same getter and setter behavior.
        /// </summary>
        internal bool IsChanged { get { return IsModified; } set { IsModified = value; } }

        /// <summary>
        /// Container elements are written as a reference built from their ObjectNumber followed by
        /// 0 R. Every other element writes itself inline and is followed by a space. The
        /// objectNumber passed in goes unchanged to each inline element.
        /// </summary>
        internal override void WriteTo(SaveContext saveContext, long objectNumber)
        {
            saveContext.Stream.WriteAscii("[");

            for (int i = 0; i < items.Count; ++i)
            {
                PdfCosDictionaryContainer container = items[i] as PdfCosDictionaryContainer;
                if (container != null)
                {
                    saveContext.Stream.WriteInteger(container.ObjectNumber);
                    saveContext.Stream.WriteAscii("0 R ");
                }
                else
                {
                    items[i].WriteTo(saveContext, objectNumber);
                    saveContext.Stream.WriteAscii(" ");
                }
            }

            saveContext.Stream.WriteAscii("]");
        }

        /// <summary>
        /// Clears each element's contents recursively before emptying this list. Unlike Clear, this
        /// leaves the modified flag as it was.
        /// </summary>
        internal override void ClearItems()
        {
            for (int i = 0; i < items.Count; ++i)
            {
                items[i].ClearItems();
            }

            items.Clear();
        }

        /// <summary>
        /// Deep copy: each element is copied through its own Clone, and the copy comes out
        /// marked as modified.
        /// </summary>
        internal override PdfCosObject Clone()
        {
            // The new array, plus each Add, leaves the copy flagged modified even when the source
            // is not.
            PdfCosArray copy = new PdfCosArray();
            for (int i = 0; i < items.Count; ++i)
            {
                copy.Add(items[i].Clone());
            }

            return copy;
        }

        /// <summary>
        /// Two arrays match only when their lengths are equal and each pair at the same index
        /// matches through the element's own IsLogicalMatch. Order therefore matters: [1 2] does
        /// not match [2 1].
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosArray array = objectToMatch as PdfCosArray;
            if (array == null)
            {
                return false;
            }

            if (array.Length != this.Length)
            {
                return false;
            }

            for (int i = 0; i < this.Length; ++i)
            {
                PdfCosObject otherElement = array.GetElement(i);
                PdfCosObject element = this.GetElement(i);
                if (!element.IsLogicalMatch(otherElement))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For example, a container with ObjectNumber 0 and PresetNumber 7 followed by the number
        /// 1.5 prints as "[7 0 R 1.5 ]".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("[");

            for (int i = 0; i < items.Count; ++i)
            {
                PdfCosDictionaryContainer container = items[i] as PdfCosDictionaryContainer;
                if (container != null)
                {
                    // When the object number is still 0, PresetNumber is printed in its place, so
                    // unnumbered containers still get a distinct label.
                    long number = container.ObjectNumber == 0 ? container.PresetNumber : container.ObjectNumber;
                    builder.AppendFormat(global::System.Globalization.CultureInfo.InvariantCulture, "{0} 0 R ", number);
                }
                else
                {
                    builder.AppendFormat(global::System.Globalization.CultureInfo.InvariantCulture, "{0} ", items[i].ToString());
                }
            }

            builder.Append("]");

            return builder.ToString();
        }
    }
}
