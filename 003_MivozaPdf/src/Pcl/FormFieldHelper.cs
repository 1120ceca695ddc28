/*
 * Turns AcroForm field dictionaries into field objects and helper data. CollectFields walks /Kids
 * recursively and hands each terminal field to CreateField, which picks the field class from /FT
 * and /Ff through GetFieldType. Other helpers resolve inherited values by walking /Parent links:
 * the default appearance string, font dictionaries, and a detached copy carrying a dotted full
 * name. SeparateWidget and SplitQualifiedName go the other way and build field and widget
 * hierarchies in place. GetSubstituteFont uses a caller-owned cache so that each substitute font
 * is created once per cache.
 */
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Holds only static helpers and no state; the one thing shared across calls is the cache
    /// dictionary that callers pass to GetSubstituteFont.
    /// </summary>
    internal class FormFieldHelper
    {
        public FormFieldHelper()
        {
        }

        /// <summary>
        /// Splits a merged field-and-widget dictionary into a field plus a new widget kid, and
        /// returns the widget that should receive appearance data. A dictionary that is already a
        /// pure widget (no /Kids, /Subtype /Widget and no /FT) is returned itself. Otherwise the
        /// new widget is appended after any existing kids, so a field with two kids ends up with
        /// three.
        /// </summary>
        internal static PdfCosDictionary SeparateWidget(PdfCosDictionary field)
        {
            // prepare data.
            var subtype = field.GetEntryAsString("/Subtype", "");
            var ft = field.GetEntryAsString("/FT", "");

            PdfCosDictionaryContainer widget = null;
            var kids = field[PdfNames.Kids] as PdfCosArray;

            // widget without field type and kids is used as it is.
            if (kids == null && subtype == "/Widget" && ft == "")
            {
                widget = field as PdfCosDictionaryContainer;
            }
            else
            {
                // create new kids when there are none.
                if (kids == null)
                {
                    kids = new PdfCosArray();
                }

                // add a new widget as a kid.
                field[PdfNames.Kids] = kids;
                // The widget gets its /Type, /Subtype and /Parent before the move, so it is a
                // valid annotation even when the field had none of the moved keys.
                widget = new PdfCosDictionaryContainer();
                widget[PdfNames.Type] = PdfNames.Annot;
                widget[PdfNames.Subtype] = PdfNames.Widget;
                widget[PdfNames.Parent] = field;
                kids.Add(widget);

                /* MOVE ALL WIDGET PROPERTIES TO THE NEW KID */
                MoveEntry("/Type", field, widget);
                MoveEntry("/Subtype", field, widget);
                MoveEntry("/Rect", field, widget);
                MoveEntry("/AP", field, widget);
                MoveEntry("/AA", field, widget);
                MoveEntry("/AS", field, widget);
                MoveEntry("/F", field, widget);
                MoveEntry("/MK", field, widget);
                MoveEntry("/BS", field, widget);
                MoveEntry("/P", field, widget);
            }

            return widget;
        }

        /// <summary>
        /// Moves one key from source to target and clears it on source. A key that is absent is left
        /// alone, so it is not created with a null value on the target.
        /// </summary>
        private static void MoveEntry(string key, PdfCosDictionary source, PdfCosDictionary target)
        {
            var obj = source[key];
            if (obj != null)
            {
                source[key] = null;
                target[key] = obj;
            }
        }

        /// <summary>
        /// Returns the first non-empty /DA found on the dictionary or its nearest ancestor, or an
        /// empty string when no dictionary in the chain has one. For example, a widget without /DA
        /// whose parent has one gets the parent's string, and the grandparent is never read.
        /// </summary>
        internal static string GetDefaultAppearance(PdfCosDictionary dictionary)
        {
            var parent = dictionary[PdfNames.Parent] as PdfCosDictionary;
            var da = dictionary.GetEntryAsString("/DA", "");

            while (da == "" && parent != null)
            {
                da = parent.GetEntryAsString("/DA", "");
                parent = parent[PdfNames.Parent] as PdfCosDictionary;
            }

            return da;
        }

        /// <summary>
        /// Finds the font dictionary named by fontName. The widget's normal appearance resources are
        /// checked first, then /DR up the parent chain.
        /// </summary>
        internal static PdfCosDictionary FindFont(PdfCosDictionary dictionary, string fontName)
        {
            // The normal appearance stream's own font resources win over anything in /DR, because
            // the loop below only searches when d is still null.
            PdfCosDictionary d = null;
            var ap = dictionary[PdfNames.AP] as PdfCosDictionary;
            if (ap != null)
            {
                var n = ap[PdfNames.N] as PdfCosDictionary;
                if (n != null)
                {
                    var r = n[PdfNames.Resources] as PdfCosDictionary;
                    if (r != null)
                    {
                        var f = r[PdfNames.Font] as PdfCosDictionary;
                        if (f != null)
                        {
                            d = f[fontName] as PdfCosDictionary;
                        }
                    }
                }
            }

            // The whole /DR parent chain is searched once per name in order, so the requested name
            // at any level beats the fallback names at the nearest level. With fontName "/Cour"
            // and only "/Helv" in /DR, the /Helv dictionary is returned.
            string[] variants = { fontName, "/Helv", "/Helvetica" };
            var i = 0;
            do
            {
                var tmp = dictionary;
                if (d == null)
                {
                    while (tmp != null)
                    {
                        var dr = tmp[PdfNames.DR] as PdfCosDictionary;
                        if (dr != null)
                        {
                            var f = dr[PdfNames.Font] as PdfCosDictionary;
                            if (f != null)
                            {
                                // GetEntryAsContainer with a null default leaves d null when the
                                // name is missing, so the walk moves on to the next parent.
                                d = f.GetEntryAsContainer(variants[i], null);
                            }
                        }

                        if (d != null)
                        {
                            break;
                        }

                        tmp = tmp[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                // The outer loop stops at the first hit; after all three names fail, i equals
                // variants.Length and d is still null.
                if (d != null)
                {
                    break;
                }

                i++;
            } while (i != variants.Length);

            // Last resort when no dictionary in the chain has a usable font: known names get a new
            // Type1 font dictionary built in memory and not added to any resources. Any other name
            // returns null.
            if (d == null)
            {
                switch (fontName)
                {
                    case "/Arial":
                    case "/ArialMT":
                    case "/Helv":
                    case "/Helvetica":
                        // Four names map to one base font and two others map to a second, all with
                        // WinAnsi encoding. For example, "/ArialMT" with no /DR anywhere yields
                        // the first of these dictionaries.
                        d = new PdfCosDictionaryContainer();
                        d[PdfNames.Type] = PdfNames.Font;
                        d[PdfNames.Subtype] = PdfNames.Type1;
                        d[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                        d[PdfNames.BaseFont] = PdfNames.Helvetica;
                        break;

                    case "/Cour":
                    case "/Courier":
                        d = new PdfCosDictionaryContainer();
                        d[PdfNames.Type] = PdfNames.Font;
                        d[PdfNames.Subtype] = PdfNames.Type1;
                        d[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                        d[PdfNames.BaseFont] = PdfNames.Courier;
                        break;
                }
            }

            return d;
        }

        /// <summary>
        /// Builds a detached copy of a field with the entries of its named ancestors merged in, and
        /// with /T replaced by the dotted full name. Returns null for null input, and also when no
        /// /FT is found on the dictionary or on any ancestor that was visited.
        /// </summary>
        internal static PdfCosDictionary CopyWithInheritedEntries(PdfCosDictionary dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            // /Parent is cleared on the copy so the result stands alone; it is not cleared on the
            // input.
            var field = new PdfCosDictionaryContainer(dictionary);
            field[PdfNames.Parent] = null;
            var fullName = dictionary.GetEntryAsString("/T", "");
            var ft = dictionary.GetEntryAsString("/FT", "");
            var tmp = dictionary[PdfNames.Parent] as PdfCosDictionary;
            while (tmp != null)
            {
                // /FT is read from each ancestor before the /T check, so an unnamed ancestor can
                // still supply the type even though its other entries are not merged.
                if (ft == "")
                {
                    ft = tmp.GetEntryAsString("/FT", "");
                }

                var t = tmp.GetEntryAsString("/T", "");
                // The walk stops at the first ancestor without /T. For example, with a widget "a",
                // a parent "b" and an unnamed grandparent, the name is "b.a", and the grandparent
                // contributes only /FT.
                if (t == "")
                {
                    break;
                }

                if (ft == "")
                {
                    ft = tmp.GetEntryAsString("/FT", "");
                }

                // Each named ancestor's /T is put in front, building the name from the leaf up to
                // the root.
                fullName = fullName != "" ? t + "." + fullName : t;
                var keys = tmp.Keys;
                foreach (var key in keys)
                {
                    switch (key)
                    {
                        case "/Kids":
                        case "/Parent":
                            continue;
                    }

                    if (field[key] == null)
                    {
                        // The value is passed through Clone before it is stored, so the
                        // detached field does not hold the ancestor's own object.
                        field[key] = tmp[key].Clone();
                    }
                    else if (key == "/AA" || tmp[PdfNames.AA] != null)
                    {
                        // Merges trigger entries: only triggers the copy lacks are added from the
                        // ancestor's /AA, so the nearest definition of a trigger wins. When the
                        // same ancestor is visited again, nothing new is added.
                        var fieldAA = field[PdfNames.AA] as PdfCosDictionary;
                        if (fieldAA == null)
                        {
                            fieldAA = new PdfCosDictionary();
                        }

                        var toolAA = tmp[PdfNames.AA] as PdfCosDictionary;
                        var aaKeys = toolAA.Keys;
                        foreach (var aaKey in aaKeys)
                        {
                            if (fieldAA[aaKey] == null)
                            {
                                fieldAA[aaKey] = toolAA[aaKey].Clone();
                            }
                        }

                        // An empty merged /AA dictionary is not stored, so the copy does not gain
                        // an empty /AA entry.
                        if (fieldAA.Count > 0)
                        {
                            field[PdfNames.AA] = fieldAA;
                        }
                    }
                }

                tmp = tmp[PdfNames.Parent] as PdfCosDictionary;
            }

            // assign the full name only to a field with a known type
            if (ft != "")
            {
                field[PdfNames.T] = new PdfCosString(fullName);
            }
            else
            {
                // Without a field type the copy is not returned, because CreateField would treat
                // it as unknown.
                field = null;
            }

            return field;
        }

        /// <summary>
        /// Adds a field object to fields for every terminal field under the array, recursing
        /// through intermediate nodes. Items that are not dictionaries are skipped, and a node with
        /// an empty /Kids array counts as terminal.
        /// </summary>
        internal static void CollectFields(PdfCosArray array, PdfFieldCollection fields)
        {
            for (var i = 0; i < array.Length; i++)
            {
                var field = array[i] as PdfCosDictionary;
                if (field == null)
                {
                    continue;
                }

                var innerArray = field[PdfNames.Kids] as PdfCosArray;
                var innerArrayFlag = innerArray != null && innerArray.Length != 0;
                if (innerArrayFlag)
                {
                    // kids that start with an unnamed widget are widgets of this field
                    var firstField = innerArray[0] as PdfCosDictionary;
                    // Only the first kid is checked: if it is a widget without /T, all kids are
                    // taken as this field's widgets and the field itself is created, not its kids.
                    var subtype = firstField.GetEntryAsString("/Subtype", "");
                    var kidName = firstField.GetEntryAsString("/T", "");
                    if (subtype == "/Widget" && kidName.Length == 0)
                    {
                        innerArrayFlag = false;
                    }
                }

                if (innerArrayFlag)
                {
                    CollectFields(innerArray, fields);
                }
                else
                {
                    // Passing false means the existing dictionary is wrapped as it is, without
                    // adding a widget.
                    var pdfField = CreateField(field, false);
                    fields.AddDirect(pdfField);
                }
            }
        }

        /// <summary>
        /// Rewrites a dotted /T into a chain of new parent dictionaries and returns the topmost
        /// one. For "a.b.c", the input's /T becomes "c", it gets a parent "b", and "b" gets the
        /// returned root "a". Each new parent holds a one-element /Kids.
        /// </summary>
        internal static PdfCosDictionary SplitQualifiedName(PdfCosDictionary dictionary)
        {
            var t = dictionary.GetEntryAsString("/T", "");
            var tparts = t.Split('.');
            var tmp = dictionary;
            dictionary[PdfNames.T] = new PdfCosString(tparts[tparts.Length - 1]);
            // When /T has no dot, the loop does not run and the input is returned with its /T
            // unchanged in value.
            for (var i = tparts.Length - 2; i >= 0; i--)
            {
                var parent = new PdfCosDictionaryContainer();
                parent[PdfNames.T] = new PdfCosString(tparts[i]);
                tmp[PdfNames.Parent] = parent;
                var kids = new PdfCosArray();
                kids.Add(tmp);
                parent[PdfNames.Kids] = kids;
                tmp = parent;
            }

            return tmp;
        }

        /// <summary>
        /// Wraps a dictionary in the field class that matches its /FT and /Ff; createWidget is
        /// passed through to every typed field class.
        /// </summary>
        internal static PdfField CreateField(PdfCosDictionary dictionary, bool createWidget)
        {
            var ft = dictionary.GetEntryAsString("/FT", "");
            var flags = dictionary.GetEntryAsInt("/Ff", 0);
            var fieldType = GetFieldType(ft, flags);
            var t = dictionary.GetEntryAsString("/T", "");

            PdfField field = null;
            switch (fieldType)
            {
                case PdfFieldType.TextBox:
                    field = new PdfTextBoxField(t, dictionary, createWidget);
                    break;
                case PdfFieldType.PushButton:
                    field = new PdfPushButtonField(t, dictionary, createWidget);
                    break;
                case PdfFieldType.CheckBox:
                    field = new PdfCheckBoxField(t, dictionary, createWidget);
                    break;
                case PdfFieldType.RadioButton:
                    field = new PdfRadioButtonField(t, dictionary, createWidget);
                    break;
                case PdfFieldType.ComboBox:
                    field = new PdfComboBoxField(t, dictionary, createWidget);
                    break;
                case PdfFieldType.ListBox:
                    field = new PdfListBoxField(t, dictionary, createWidget);
                    break;
                case PdfFieldType.Signature:
                    field = new PdfSignatureField(t, dictionary, createWidget);
                    break;
                case PdfFieldType.Unknown:
                    // An unknown type produces a bare field that holds only the name; the
                    // dictionary and createWidget are not passed on.
                    field = new PdfField(t);
                    break;
            }

            return field;
        }

        /// <summary>
        /// Maps /FT and /Ff to a field type. The conditions exclude each other, so at most one
        /// branch assigns, and any other /FT, including an empty one, stays Unknown.
        /// </summary>
        private static PdfFieldType GetFieldType(string ft, int flags)
        {
            var type = PdfFieldType.Unknown;
            if (ft == "/Tx")
            {
                type = PdfFieldType.TextBox;
            }

            // For buttons, 0x10000 is tested before 0x8000. For example, /Btn with Ff 0x18000 is a
            // push button, 0x8000 alone is a radio button, and 0 is a check box.
            if (ft == "/Btn" && (flags & 0x10000) == 0x10000)
            {
                type = PdfFieldType.PushButton;
            }

            if (ft == "/Btn" && (flags & 0x10000) != 0x10000 && (flags & 0x8000) != 0x8000)
            {
                type = PdfFieldType.CheckBox;
            }

            if (ft == "/Btn" && (flags & 0x10000) != 0x10000 && (flags & 0x8000) == 0x8000)
            {
                type = PdfFieldType.RadioButton;
            }

            // A choice field is a combo box when 0x20000 is set, and a list box otherwise, so /Ch
            // with Ff 0 is a list box.
            if (ft == "/Ch" && (flags & 0x20000) == 0x20000)
            {
                type = PdfFieldType.ComboBox;
            }

            if (ft == "/Ch" && (flags & 0x20000) != 0x20000)
            {
                type = PdfFieldType.ListBox;
            }

            if (ft == "/Sig")
            {
                type = PdfFieldType.Signature;
            }

            return type;
        }

        /// <summary>
        /// Picks a substitute font for the text according to the category returned by
        /// TextLayoutHelper.GetScriptClass. Fonts that are created are cached in cache under "Font:"
        /// plus a face name, so every field reuses one instance. Null or empty text returns the
        /// input font.
        /// </summary>
        internal static PdfFont GetSubstituteFont(PdfFont sourceFont, string text, Dictionary<string, object> cache)
        {
            // Starts from the source font, so any category without a matching case below, and any
            // branch that breaks early, returns it unchanged.
            var font = sourceFont;

            // substitute fonts.
            if (!string.IsNullOrEmpty(text))
            {
                // Case 1 handles standard fonts and simple TrueType fonts; cases 2 to 4 each map
                // to one fixed CJK standard face.
                var choice = TextLayoutHelper.GetScriptClass(text);
                switch (choice)
                {
                    case 1:
                        var standardFont = sourceFont as PdfStandardFont;
                        if (standardFont != null)
                        {
                            // Standard faces other than the three listed fall back to the same
                            // face name as the first case.
                            var faceName = "Arial";
                            switch (standardFont.FontFace)
                            {
                                case PdfStandardFontFace.Helvetica:
                                    faceName = "Arial";
                                    break;
                                case PdfStandardFontFace.Courier:
                                    faceName = "Courier New";
                                    break;
                                case PdfStandardFontFace.TimesRoman:
                                    faceName = "Times New Roman";
                                    break;
                            }

                            // A cached font is returned with whatever size it was given when it
                            // was created. A later call with a different sourceFont.Size still
                            // gets that first instance.
                            if (cache.ContainsKey("Font:" + faceName))
                            {
                                font = cache["Font:" + faceName] as PdfTrueTypeFont;
                            }
                            else
                            {
                                // When no installed font has this face name, the break leaves font
                                // as sourceFont, and nothing is cached, so the next call looks it
                                // up again.
                                var fontStream = TrueTypeFontProgram.FindInstalledFont(faceName, 0);
                                if (fontStream == null)
                                {
                                    break;
                                }

                                font = new PdfTrueTypeFont(fontStream, 10d, true, true);
                                // The constructor's size is replaced at once with the source
                                // font's size, so the first field that needs the substitute sets
                                // its size.
                                font.Size = sourceFont.Size;
                                fontStream = null;
                                cache["Font:" + faceName] = font;
                            }

                            break;
                        }

                        var ttfFont = sourceFont as PdfTrueTypeFont;
                        // Only TrueType fonts with IsSimpleFont set are replaced; others are
                        // returned unchanged.
                        if (ttfFont == null || !ttfFont.IsSimpleFont)
                        {
                            break;
                        }

                        // Keying by the name without subset prefix lets subsets of the same face
                        // share one Unicode font.
                        if (cache.ContainsKey("Font:" + ttfFont.NameWithoutSubsetPrefix))
                        {
                            font = cache["Font:" + ttfFont.NameWithoutSubsetPrefix] as PdfTrueTypeFont;
                        }
                        else
                        {
                            font = ttfFont.CreateUnicodeFont();
                            cache["Font:" + ttfFont.NameWithoutSubsetPrefix] = font;
                        }

                        break;

                    case 2:
                        // A font whose Encoding is a Ucs2Encoding is kept as it is, so no cached
                        // replacement is used for it. This same rule applies to the matching
                        // branches in cases 3 and 4.
                        if (sourceFont.Encoding != null && sourceFont.Encoding is Ucs2Encoding)
                        {
                            font = sourceFont;
                        }
                        else if (cache.ContainsKey("Font:HanyangSystemsGothicMedium"))
                        {
                            // The size of the CJK font is fixed at creation from the first
                            // sourceFont that needs it; cases 3 and 4 behave the same way with
                            // their own cache keys.
                            font = cache["Font:HanyangSystemsGothicMedium"] as PdfStandardCjkFont;
                        }
                        else
                        {
                            font = new PdfStandardCjkFont(CjkStandardFontFace.HanyangSystemsGothicMedium, sourceFont.Size);
                            cache["Font:HanyangSystemsGothicMedium"] = font;
                        }

                        break;

                    case 3:
                        if (sourceFont.Encoding != null && sourceFont.Encoding is Ucs2Encoding)
                        {
                            font = sourceFont;
                        }
                        else if (cache.ContainsKey("Font:SinoTypeSongLight"))
                        {
                            font = cache["Font:SinoTypeSongLight"] as PdfStandardCjkFont;
                        }
                        else
                        {
                            font = new PdfStandardCjkFont(CjkStandardFontFace.SinoTypeSongLight, sourceFont.Size);
                            cache["Font:SinoTypeSongLight"] = font;
                        }

                        break;

                    case 4:
                        if (sourceFont.Encoding != null && sourceFont.Encoding is Ucs2Encoding)
                        {
                            font = sourceFont;
                        }
                        else if (cache.ContainsKey("Font:KozMinProVIRegular"))
                        {
                            font = cache["Font:KozMinProVIRegular"] as PdfStandardCjkFont;
                        }
                        else
                        {
                            font = new PdfStandardCjkFont(CjkStandardFontFace.KozMinProVIRegular, sourceFont.Size);
                            cache["Font:KozMinProVIRegular"] = font;
                        }

                        break;
                }
            }

            return font;
        }
    }
}
