/*
 * Wraps one CollectionField dictionary that describes a portfolio attribute: its /Subtype, display
 * name, order, visibility and editability, each read with a default when its entry is missing.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioAttributeDefinition
    {
        private PdfCosDictionary m_Node;

        public PdfPortfolioAttributeDefinition()
        {
            m_Node = new PdfCosDictionary();
            m_Node[PdfNames.Type] = PdfNames.CollectionField;
        }

        internal PdfPortfolioAttributeDefinition(PdfCosDictionary cosDictionary)
        {
            m_Node = cosDictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return m_Node;
            }
        }

        public PdfPortfolioAttributeDefinitionType Type
        {
            get
            {
                PdfPortfolioAttributeDefinitionType type = PdfPortfolioAttributeDefinitionType.NoType;
                string typeName = m_Node.GetEntryAsString("/Subtype", null);

                if (typeName != null)
                {
                    // Maps /Subtype to the enum by its position in s_TypeNames, so enum members
                    // must follow the table's order. A missing entry gives NoType, and a name not
                    // in the table gives the value -1, since Array.IndexOf returns -1.
                    int index = Array.IndexOf(s_TypeNames, typeName);

                    type = (PdfPortfolioAttributeDefinitionType) index;
                }

                return type;
            }
            set
            {
                // Negative values are rejected, and accepted values index s_TypeNames directly, so
                // only 0 to 7 have a name.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Type", "Field type cannot be NoType or Unknown.");
                }

                string name = s_TypeNames[(int) value];
                m_Node[PdfNames.Subtype] = PdfNames.GetMatchingName(name);
            }
        }

        public string Name
        {
            get
            {
                return m_Node.GetEntryAsString("/N", null);
            }
            set
            {
                // An empty name is rejected with the same exception as null.
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Name", "Name cannot be null or empty.");
                }

                m_Node[PdfNames.N] = new PdfCosString(value);
            }
        }

        public int Order
        {
            get
            {
                // Order defaults to 0, and Visible and Editable default to true when their entries
                // are absent.
                return m_Node.GetEntryAsInt("/O", 0);
            }
            set
            {
                m_Node[PdfNames.O] = new PdfCosNumber(value);
            }
        }

        public bool Visible
        {
            get
            {
                return m_Node.GetEntryAsBool("/V", true);
            }
            set
            {
                m_Node[PdfNames.V] = new PdfCosBoolean(value);
            }
        }

        public bool Editable
        {
            get
            {
                return m_Node.GetEntryAsBool("/E", true);
            }
            set
            {
                m_Node[PdfNames.E] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Subtype names in enum order: a name's position in this table is its enum value.
        /// </summary>
        private static string[] s_TypeNames = new string[]
        {
            "/S",
            "/D",
            "/N",
            "/F",
            "/Desc",
            "/ModDate",
            "/CreationDate",
            "/Size"
        };
    }
}
