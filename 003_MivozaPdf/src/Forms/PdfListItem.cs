using System;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents an item to display in a list field.
    /// </summary>
    public class PdfListItem
    {
        private string _name;
        private string _value;

        /// <summary>
        /// A null name becomes empty, but a null value is rejected, so Value is never null.
        /// </summary>
        public PdfListItem(string name, string value)
        {
            if (value == null)
                throw new ArgumentNullException("Value cannot be null.");

            _name = (name == null) ? String.Empty : name;
            _value = value;
        }

        internal static PdfListItem Create(string name, string choice)
        {
            return new PdfListItem(name, choice);
        }

        /// <summary>
        /// Gets or sets name of list item.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = (value == null) ? String.Empty : value;
            }
        }

        /// <summary>
        /// Gets or sets the value of list item.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            // The setter is stricter than the constructor: it also rejects an empty string, which
            // the constructor accepts.
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Value", "Value cannot be null or empty.");
                }
                _value = value;
            }
        }
    }
}
