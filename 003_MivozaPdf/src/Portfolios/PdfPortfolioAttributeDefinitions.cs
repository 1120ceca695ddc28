/*
 * Holds a portfolio's CollectionSchema dictionary together with a lookup of its attribute
 * definitions. The lookup is keyed by the escaped, slash-prefixed names that the dictionary itself
 * uses. The indexer converts plain names to that form and writes each change to both the
 * dictionary and the lookup, and Keys converts them back.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Portfolios
{
    public class PdfPortfolioAttributeDefinitions
    {
        private PdfCosDictionary m_Node;
        private Dictionary<string, PdfPortfolioAttributeDefinition> m_Dict;

        public PdfPortfolioAttributeDefinitions()
        {
            m_Node = new PdfCosDictionary();
            m_Node[PdfNames.Type] = PdfNames.CollectionSchema;
            m_Dict = new Dictionary<string, PdfPortfolioAttributeDefinition>();
        }

        internal PdfPortfolioAttributeDefinitions(PdfCosDictionary node)
        {
            m_Node = node;
            m_Dict = new Dictionary<string, PdfPortfolioAttributeDefinition>();

            string[] keys = node.Keys;

            // Only dictionary-valued entries become definitions, so the /Type name entry never
            // reaches the lookup.
            foreach (string key in keys)
            {
                PdfCosDictionary dictionary = node[key] as PdfCosDictionary;
                if (dictionary != null) // keys that will be encountered that are of different type will be ignored.
                {
                    PdfPortfolioAttributeDefinition definition = new PdfPortfolioAttributeDefinition(dictionary);
                    m_Dict[key] = definition;
                }
            }
        }

        /// <summary>
        /// Another name for CosDictionary.
        /// </summary>
        internal PdfCosDictionary PdfDictionary
        {
            get { return CosDictionary; }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return m_Node;
            }
        }

        public PdfPortfolioAttributeDefinition this[string key]
        {
            get
            {
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key", "key cannot be null or empty.");
                }

                // Plain names are escaped and given a leading '/' to match the stored keys; an
                // absent key returns null.
                key = "/" + PdfLexerUtils.EscapeName(key);

                if (m_Dict.ContainsKey(key))
                {
                    return m_Dict[key];
                }
                return null;
            }
            set
            {
                if (key == null || key.Length == 0)
                {
                    throw new ArgumentNullException("key", "key cannot be null or empty.");
                }

                // Only the exact plain name 'Type' is refused, which keeps the schema's /Type
                // entry from being replaced.
                if (key == "Type")
                {
                    throw new ArgumentException("key", "'Type' is a reserved key.");
                }

                key = "/" + PdfLexerUtils.EscapeName(key);

                // A definition is stored in both the dictionary and the lookup, and null removes
                // the key from both.
                if (value != null)
                {
                    m_Node[key] = value.CosDictionary;
                    m_Dict[key] = value;
                }
                else
                {
                    if (m_Dict.ContainsKey(key))
                    {
                        m_Dict.Remove(key);
                    }

                    m_Node.RemoveEntry(key);
                }
            }
        }

        public string[] Keys
        {
            get
            {
                // Reverses the indexer's conversion by dropping the first character and unescaping
                // the rest; the order follows the lookup's enumeration.
                string[] keys = new string[m_Dict.Count];
                m_Dict.Keys.CopyTo(keys, 0);

                for (int i = 0; i < keys.Length; ++i)
                {
                    keys[i] = PdfLexerUtils.UnescapeName(keys[i].Substring(1));
                }

                return keys;
            }
        }
    }
}
