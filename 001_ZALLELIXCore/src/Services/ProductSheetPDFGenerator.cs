/*
 * Builds a product-sheet PDF with a flow-document engine in one of two modes, chosen by the static
 * is_being_attach_to_list flag that each GeneratePDF overload sets. In gallery mode the result is
 * a flow document with a logo header and an image mosaic, returned to the caller. In list mode
 * each item is drawn onto fixed-height form objects, and the pages get a title and page numbers
 * before the file service saves them. CreatePDF rebuilds fonts, defaults and the document, then
 * adds the header, the footer and the body in that order. All layout state lives in static fields,
 * so every call overwrites what the last one left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity;
using Mivoza.Pdf;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace ZALLELIX.Core.Services
{
    public static class ProductSheetPDFGenerator
    {
        /// <summary>
        /// Passed as the colour palette to both mosaic helper calls.
        /// </summary>
        private static PdfRgbColor[] pdfColors = new[] {
                new PdfRgbColor(188,188,188 ),
                new PdfRgbColor(211,211,211 ),
                new PdfRgbColor(172,172,172 ),
            };

        // services
        private static IFileService fileService = WebApp.Container.Resolve<IFileService>();

        //fonts
        static PdfFont defaultRowFont;
        /// <summary>
        /// These fonts are only assigned inside CreateDefaults, so they stay null until a document
        /// has been created; the path overload of GeneratePDF draws with headerPageFont and
        /// defaultRowFont after that has happened.
        /// </summary>
        static PdfFont footerFont;
        static PdfFont headerPageFont;
        static PdfFont titleProductFont;
        static PdfFont subtitleProductFont;
        static PdfFont galleryFont;

        //PDF Sizing constants
        static readonly int pdf_width = 595;
        /// <summary>
        /// With pdf_width this gives 595 by 842 points, the A4 page size; CreateDefaults applies
        /// both to every page.
        /// </summary>
        static readonly int pdf_height = 842;
        static PdfColor defaultFontColor;
        /// <summary>
        /// Background for every form block that AddProduct adds, including blocks flushed at a page
        /// break.
        /// </summary>
        static PdfColor productBackgroundColor = new PdfRgbColor(236, 236, 236);
        /// <summary>
        /// Grey brush for the sublabel, the dimensions alert and price values that have no label.
        /// </summary>
        static PdfBrush lightBrush = new PdfBrush(new PdfRgbColor(134, 134, 134));

        static float marginLeft = 40;
        /// <summary>
        /// Used for the logo's right offset in the header and the footer's right inner margin; the
        /// content forms use marginLeft on both sides.
        /// </summary>
        static float marginRight = 60;
        /// <summary>
        /// Logo top offset in the header form; AddProduct and AddProductImagesMosaic declare their
        /// own local marginTop of 30, which hides this field.
        /// </summary>
        static float marginTop = 40;
        /// <summary>
        /// pdf_width / 2 is integer division, so 595 gives 297, minus 80 gives 217 points for the
        /// image column.
        /// </summary>
        static float firstColumnWidth = pdf_width / 2 - 2 * marginLeft;
        /// <summary>
        /// 595 - 80 = 515 points, the mosaic width in gallery mode.
        /// </summary>
        static int contentWidth = pdf_width - (int)marginLeft * 2;

        static PdfPen headerRowBorderLine;
        static PdfPen tableRowBorderLine;
        /// <summary>
        /// Replaced by model.Translations on each CreatePDF call, which may be null; Translate and
        /// the price label check for that.
        /// </summary>
        static Dictionary<string, string> Translations = new Dictionary<string, string>();

        // Flow document
        static PdfFlowDocumentDefaults fdd;
        /// <summary>
        /// The flow document that every Add* method writes into; CreatePDF creates a new one on
        /// each call.
        /// </summary>
        static PdfFlowDocument document;

        // Image mosaic

        const int mosaicImageHeight = 125;
        /// <summary>
        /// Height of every content form; add and wrapAndAdd start a new page before content would
        /// go past it, and mosaicImageHeight sizes the header form in list mode.
        /// </summary>
        const int contentHeight = 600;

        /// <summary>
        /// Falls back to the key itself when the dictionary is null, the key is missing or the
        /// stored value is null, so Translate("Gallery") with no entry yields "Gallery".
        /// </summary>
        private static string Translate(string key)
        {
            string value;
            return Translations != null && Translations.TryGetValue(key, out value) && value != null ? value : key;
        }

        /// <summary>
        /// Gallery mode: returns the unpaginated flow document, or null when building fails or the
        /// model has no gallery images.
        /// </summary>
        public static PdfFlowDocument GeneratePDF(PDFArguments model)
        {
            try
            {
                // Must be set before CreatePDF, because CreatePDF, AddHeader and
                // AddProductImagesMosaic all branch on it.
                is_being_attach_to_list = true;
                return CreatePDF(model);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// List mode: lays out every item, adds a title and page numbers, and hands the bytes to
        /// the file service; returns true only once the save call has returned.
        /// </summary>
        public static bool GeneratePDF(PDFArguments model, string path)
        {
            try
            {
                is_being_attach_to_list = false;
                // Converting to a fixed document lays out real pages so they can be drawn on
                // directly; a null from CreatePDF fails here and the method returns false.
                PdfFixedDocument doc = CreatePDF(model).GetFixedDocument();
                // The title is drawn only on the first page, at y 75, over the area the header
                // reserves.
                doc.Pages[0].Graphics.DrawString(Translate("Product Sheet"), headerPageFont, new PdfBrush(PdfRgbColor.Black), marginLeft, 75);

                // A single-page sheet gets no "1/1" marker.
                if (doc.Pages.Count > 1)
                {
                    int current = 1;
                    foreach (PdfPage page in doc.Pages)
                    {
                        string pagination = string.Format("{0}/{1}", current++, doc.Pages.Count);
                        // The text width is estimated at 4 points per character, so "2/3" on a 595
                        // by 842 page is drawn at x 595 - 40 - 12 = 543 and y 804.8.
                        page.Graphics.DrawString(pagination, defaultRowFont, new PdfBrush(new PdfRgbColor(178, 178, 178)), page.Width - marginLeft - (pagination.Length * 4), page.Height - 37.2d);
                    }
                }

                // The document is saved to memory first because the file service takes a byte
                // array.
                using (MemoryStream stream = new MemoryStream())
                {
                    doc.Save(stream);
                    fileService.Save(path, stream.ToArray());
                }
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        private static PdfFlowDocument CreatePDF(PDFArguments model)
        {
            try
            {

                // Runs first because the PdfFlowDocument constructor reads fdd and the header,
                // footer and body need the fonts.
                CreateDefaults();
                document = new PdfFlowDocument(fdd) { PdfVersion = PdfVersion.V1_7 };

                // Set before AddHeader, which translates the "Gallery" title.
                Translations = model.Translations;

                // Header and footer are added before any body content and become the main header
                // and footer of every page.
                AddHeader(model);
                AddFooter(model);
                // In gallery mode a missing or empty gallery ends with null; in list mode isLast
                // is true for any item that Equals the last item.
                if (is_being_attach_to_list)
                {
                    if (model.Gallery != null && model.Gallery.Length > 0)
                        AddProductImagesMosaic(model.Gallery);
                    else
                        return null;
                }
                else
                    foreach (PDFItemModel i in model.Items)
                        AddProduct(i, model.ShowPrices, i.SinglePrice, model.ListFooter, i.Equals(model.Items.Last()));

                return document;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Resets page defaults, pens, colours and fonts so each document starts from the same
        /// values.
        /// </summary>
        private static void CreateDefaults()
        {
            fdd = new PdfFlowDocumentDefaults();
            fdd.PageDefaults.Width = pdf_width;
            fdd.PageDefaults.Height = pdf_height;
            // Zero side margins let full-width forms fill the page; horizontal spacing comes from
            // marginLeft inside each form.
            fdd.PageDefaults.Margins.Left = 0;
            fdd.PageDefaults.Margins.Right = 0;

            headerRowBorderLine = new PdfPen(PdfRgbColor.Black, 1);
            tableRowBorderLine = new PdfPen(PdfRgbColor.LightGray, 1);

            defaultFontColor = new PdfRgbColor(79, 79, 79);
            // Three font streams from the Fonts resources; several fonts below are built from the
            // same stream.
            Stream regular = fileService.GetResourceStream("OpenSans-Regular", "ttf", "Fonts");
            Stream bold = fileService.GetResourceStream("OpenSans-Bold", "ttf", "Fonts");
            Stream light = fileService.GetResourceStream("OpenSans-Light", "ttf", "Fonts");

            footerFont = new PdfAnsiTrueTypeFont(regular, 6.0, true);
            // Setting Position back to 0 lets the next font built from this stream read it from
            // the start.
            regular.Position = 0;

            headerPageFont = new PdfAnsiTrueTypeFont(light, 28.0, true);
            regular.Position = 0;

            titleProductFont = new PdfAnsiTrueTypeFont(regular, 17.0, true);
            regular.Position = 0;

            subtitleProductFont = new PdfAnsiTrueTypeFont(regular, 10.0, true);
            regular.Position = 0;

            defaultRowFont = new PdfAnsiTrueTypeFont(regular, 8.0, true);
            light.Position = 0;

            galleryFont = new PdfAnsiTrueTypeFont(light, 16.0, true);
        }

        private static void AddHeader(PDFArguments pdfModel)
        {
            try
            {
                //header
                int headerHeight = is_being_attach_to_list ? 40 : 0;
                // Gallery mode reserves 40 points at the top of the page; list mode reserves none
                // and draws its header inside the form.
                PdfFlowDocumentHeader header = new PdfFlowDocumentHeader() { TopMargin = headerHeight };

                // A full-width form 125 points high; it is created in both modes but added to the
                // header only in list mode.
                PdfFormXObject form = new PdfFormXObject(pdf_width, mosaicImageHeight);

                // The logo must fit a 150 by 50 point box.
                double max_logo_width = 150;
                double max_logo_height = 50;

                if (is_being_attach_to_list)
                {
                    // A one-column table whose rows stack vertically: optional logo, the "Gallery"
                    // title, then an empty spacer row.
                    PdfFlowTableContent content = new PdfFlowTableContent(1) { MinRowHeight = 40 };
                    content.InnerMargins = new PdfFlowContentMargins(marginLeft, marginLeft, 0, 0);

                    PdfImage img = null;
                    if (pdfModel.Logo != null)
                    {
                        img = PDFGeneratorHelper.GetImageContent(pdfModel.Logo.Path);
                        // The width the logo would have at 50 points high: a 600 by 200 image
                        // gives 150, and an 800 by 100 image gives 400.
                        double logoWidth = img.Width / (img.Height / max_logo_height);

                        PdfFlowTableImageCell imgCell = new PdfFlowTableImageCell(img)
                        {
                            HorizontalAlign = PdfGraphicAlign.Far,
                            InnerMargins = new PdfFlowContentMargins(0, 0, 0, 15)
                        };
                        // Only one dimension is set: width 150 when the scaled width passes 150
                        // (the 800 by 100 case), otherwise height 50.
                        if (logoWidth > max_logo_width)
                            imgCell.ImageWidth = max_logo_width;
                        else
                            imgCell.ImageHeight = max_logo_height;

                        content.Rows.Add().Cells.Add(imgCell);
                    }

                    content.Rows.Add().Cells.Add(
                        new PdfFlowTableStringCell(Translate("Gallery"))
                        {
                            Font = galleryFont,
                            VerticalAlign = PdfGraphicAlign.Center,
                            InnerMargins = new PdfFlowContentMargins(0, 0, 15, 15)
                        });

                    // An empty cell with 20-point top and bottom margins, used only as space below
                    // the title.
                    content.Rows.Add().Cells.Add(
                        new PdfFlowTableStringCell()
                        {
                            InnerMargins = new PdfFlowContentMargins(0, 0, 20, 20)
                        });

                    if (content.Rows.Count > 0)
                        header.Content.Add(content);

                    document.HeadersFooters.MainHeader = header;
                }
                else
                {
                    // In list mode the header is the white 125-point form, with the logo drawn
                    // into it below.
                    header.Content.Add(new PdfFlowFormXObjectContent(form) { Background = new PdfBrush(PdfRgbColor.White) });

                    if (pdfModel.Logo != null)
                    {
                        PdfImage img = PDFGeneratorHelper.GetImageContent(pdfModel.Logo.Path);

                        // Scale to 50 points high first, then clamp the width and then the height,
                        // keeping the aspect ratio each time.
                        double logoWidth = img.Width / (img.Height / max_logo_height);
                        double logoHeight = img.Height * logoWidth / img.Width;

                        // For a 1000 by 100 image, width 500 is clamped to 150 and the height
                        // becomes 100 * 150 / 1000 = 15; a 300 by 300 image stays 50 by 50.
                        if (logoWidth > max_logo_width)
                        {
                            logoWidth = max_logo_width;
                            logoHeight = img.Height * logoWidth / img.Width;
                        }
                        if (logoHeight > max_logo_height)
                        {
                            logoHeight = max_logo_height;
                            logoWidth = img.Width * logoHeight / img.Height;
                        }
                        // Right-aligned with a 60-point right margin: a 150-wide logo starts at x
                        // 595 - 150 - 60 = 385, 40 points from the top.
                        form.Graphics.DrawImage(img, pdf_width - logoWidth - marginRight, marginTop, logoWidth, logoHeight);
                    }
                    document.HeadersFooters.MainHeader = header;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private static void AddFooter(PDFArguments model)
        {
            try
            {
                // 28 points are kept below the footer; the page number is drawn in this space.
                PdfFlowDocumentFooter footer = new PdfFlowDocumentFooter() { BottomMargin = 28 };

                PdfFlowTableContent content = new PdfFlowTableContent(1);
                // An empty first row separates the footer text from the page content.
                content.Rows.Add();

                if (!string.IsNullOrEmpty(model.Footer))
                {
                    PdfFlowTableRow row = content.Rows.Add();
                    int listMode = 0;
                    // The footer string is turned into simple HTML and then into 6-point grey
                    // formatted text; listMode carries list state through the conversion by
                    // reference.
                    PdfFormattedContent footerContent = PDFGeneratorHelper.ConvertHtmlToFormattedContent(PDFGeneratorHelper.ConvertStringToSimpleHtml(model.Footer), footerFont, new PdfRgbColor(178, 178, 178), PDFGeneratorHelper.ParagraphAlignment.Left, 1.5f, true, ref listMode, spacing: 0.7f);
                    PdfFormattedContent trimmedFormattedContent = new PdfFormattedContent();
                    // Only the first four paragraphs are kept, so any longer footer text is cut
                    // off.
                    footerContent.Paragraphs.Take(4).ToList().ForEach(p => trimmedFormattedContent.Paragraphs.Add(p));

                    row.Cells.Add(
                        new PdfFlowTableCompositeCell()
                        {
                            HorizontalAlign = PdfGraphicAlign.Near,
                            VerticalAlign = PdfGraphicAlign.Far,
                            InnerMargins = new PdfFlowContentMargins(marginLeft, marginRight, 7.5, 0),
                            Content = { new PdfFlowTextContent(trimmedFormattedContent) }
                        });
                }

                footer.Content.Add(content);
                document.HeadersFooters.MainFooter = footer;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Set from the first product image and then overwritten by each mosaic helper call;
        /// AddProduct draws the alert message only when it ends up true.
        /// </summary>
        static bool include_has_dimensions_label = false;
        /// <summary>
        /// The mode flag; only the GeneratePDF overloads assign it.
        /// </summary>
        static bool is_being_attach_to_list = false;

        /// <summary>
        /// Lays out the gallery images as a mosaic on one 600-point form and appends it to the
        /// document.
        /// </summary>
        private static void AddProductImagesMosaic(PDFItemImageModel[] images)
        {
            try
            {
                PDFImageMosaicHelper imageMosaicHelper = new PDFImageMosaicHelper();
                imageMosaicHelper.MarginLeft = marginLeft;
                // Both sides use marginLeft, so the mosaic sits symmetrically inside the 515-point
                // content width.
                imageMosaicHelper.MarginRight = marginLeft;

                PdfFormXObject formObject = new PdfFormXObject(pdf_width, contentHeight);
                int marginTop = 30;

                List<PDFItemImageModel> _images = new List<PDFItemImageModel>(images);
                double topY = 0;
                if (_images.Count > 0)
                {
                    // A "Gallery" title is drawn in the form only outside gallery mode; in gallery
                    // mode AddHeader draws the title.
                    if (!is_being_attach_to_list)
                    {
                        topY += marginTop;
                        formObject.Graphics.DrawString(Translate("Gallery"), galleryFont, new PdfBrush(PdfRgbColor.Black), marginLeft, topY);
                        topY += marginTop;
                    }

                    // The helper places the images from topY and returns the new bottom Y, and
                    // through its out parameter sets the dimensions flag.
                    topY = imageMosaicHelper.
                        SetMosaicProductImagesContent(
                            formObject,
                            _images,
                            pdfColors,
                            topY,
                            contentWidth,
                            contentHeight,
                            out include_has_dimensions_label);
                }

                // The form is added only if the helper returned a positive bottom Y.
                if (topY > 0)
                    document.AddContent(new PdfFlowFormXObjectContent(formObject) { Background = new PdfBrush(PdfRgbColor.White) });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The main product image is kept between 130 and 338 points high.
        /// </summary>
        const double max_main_image_height = 338;
        const double min_main_image_height = 130;
        /// <summary>
        /// Draws one product on 600-point forms: the main image and a mosaic of the other images in
        /// the left column, then sublabel, label, description and price in the right column. Only
        /// the right column moves topY and can start a new page, so the images appear only on the
        /// first form of each product.
        /// </summary>
        private static void AddProduct(PDFItemModel p, bool showPrice, string totalPrice, string alertMessage, bool isLast = true)
        {
            try
            {
                // Reset so a previous product's value does not carry over.
                include_has_dimensions_label = false;
                PdfFormXObject formObject = new PdfFormXObject(pdf_width, contentHeight);

                int marginTop = 30;

                // 595 - 217 - 120 = 258 points for the right column, which starts at 217 + 80 =
                // 297.
                float columnRightWidth = pdf_width - firstColumnWidth - 3 * marginLeft;
                float rightColumnStart = firstColumnWidth + 2 * marginLeft;
                float topY = marginTop;
                // Checks for a page break before advancing: with topY 560 and an increment of 20,
                // 560 + 20 + 30 = 610 passes 600, so the form is flushed and topY ends at 30 + 20
                // = 50.
                void add(float increment)
                {
                    if ((topY + increment + marginTop) > contentHeight)
                    {
                        ConsoleMessagesHelper.PrintMessage("------ adding page break! ------");
                        document.AddContent(new PdfFlowFormXObjectContent(formObject) { Background = new PdfBrush(productBackgroundColor) });
                        document.StartNewPage();
                        formObject = new PdfFormXObject(pdf_width, contentHeight);
                        topY = marginTop;
                    }
                    topY += increment;
                }
                // Wraps content and flushes the form if it will not fit, but does not move topY;
                // the caller draws at topY and then calls add with the height.
                void wrapAndAdd(PdfFormattedContent content, double wrapAt)
                {
                    content.Wrap(wrapAt);
                    ConsoleMessagesHelper.PrintMessage(string.Format("next paragraph height: {0}", content.Height));
                    if (((topY + marginTop) + content.Height) > contentHeight)
                    {
                        ConsoleMessagesHelper.PrintMessage("------ adding page break! ------");
                        document.AddContent(new PdfFlowFormXObjectContent(formObject) { Background = new PdfBrush(productBackgroundColor) });
                        document.StartNewPage();
                        formObject = new PdfFormXObject(pdf_width, contentHeight);
                        topY = marginTop;
                    }
                }

                // Starts at 30 so a product without images still gets its alert text at 30 + 30 +
                // 4 = 64.
                double main_image_height = marginTop;

                if (p.Images != null)
                {
                    if (p.Images.Length > 0)
                    {
                        // Any failure while loading or drawing the main image is ignored, and the
                        // values reached so far are used for the mosaic position.
                        try
                        {
                            PdfImage image = PDFGeneratorHelper.GetImageContent(p.Images.FirstOrDefault().Path);

                            include_has_dimensions_label = p.Images.FirstOrDefault().HasDimensions;

                            double margin = marginLeft;
                            double columnTop = marginTop;
                            double columnWidth = firstColumnWidth;

                            // Images narrower than the 217-point column are never scaled up.
                            if (image.Width < firstColumnWidth)
                            {
                                if (image.Height >= max_main_image_height)
                                {
                                    main_image_height = max_main_image_height;
                                    // Scaled to 338 high: a 200 by 676 image gives 676 / 338 = 2
                                    // and a width of 100.
                                    columnWidth = image.Width / (image.Height / main_image_height);
                                    formObject.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.White), marginLeft, marginTop, firstColumnWidth, max_main_image_height);
                                }
                                else
                                {
                                    main_image_height = image.Height;
                                    columnWidth = image.Width;

                                    if (main_image_height > min_main_image_height)
                                        formObject.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.White), marginLeft, marginTop, firstColumnWidth, main_image_height);
                                    else
                                    {
                                        // Short images are centred vertically in a 130-point white
                                        // box: an image 100 high moves down 15.
                                        columnTop += (min_main_image_height - main_image_height) / 2;
                                        formObject.Graphics.DrawRectangle(new PdfBrush(PdfRgbColor.White), marginLeft, marginTop, firstColumnWidth, min_main_image_height);
                                    }
                                }
                                // Horizontal centring: a 100-wide image gets (217 - 100) / 2 =
                                // 58.5 extra points.
                                margin += (firstColumnWidth - columnWidth) / 2;

                                formObject.Graphics.DrawImage(image, margin, columnTop, columnWidth, main_image_height);

                                // Raised to the 130-point box height so the mosaic starts below
                                // the white box and not below the smaller image.
                                if (image.Height < max_main_image_height)
                                {
                                    if (main_image_height < min_main_image_height)
                                        main_image_height = min_main_image_height;
                                }
                            }
                            else
                            {
                                // Wide images are scaled to the column width: a 434 by 300 image
                                // becomes 217 by 150.
                                main_image_height = image.Height / (image.Width / firstColumnWidth);

                                if (main_image_height > max_main_image_height)
                                {
                                    main_image_height = max_main_image_height;
                                    columnWidth = image.Width / (image.Height / main_image_height);
                                    margin += (firstColumnWidth - columnWidth) / 2;
                                    // When clamped to 338 high, a second image from the same path,
                                    // fetched with different flags, is stretched across the whole
                                    // column box behind the centred image.
                                    PdfImage blurredImage = PDFGeneratorHelper.GetImageContent(p.Images.FirstOrDefault().Path, false, true);
                                    formObject.Graphics.DrawImage(blurredImage, marginLeft, marginTop, firstColumnWidth, main_image_height);
                                }
                                formObject.Graphics.DrawImage(image, margin, columnTop, columnWidth, main_image_height);
                            }
                        }
                        catch { }
                    }

                    List<PDFItemImageModel> _images = new List<PDFItemImageModel>(p.Images);
                    // The other images start 4 points below the main image.
                    double imagesBottomY = marginTop + main_image_height + 4;
                    if (_images.Count > 0)
                    {
                        // The first image is already drawn; the Count check guards the removal.
                        _images.RemoveAt(0);
                        PDFImageMosaicHelper imageMosaicHelper = new PDFImageMosaicHelper() { MarginLeft = marginLeft, MarginRight = marginLeft, MinImageHeight = 55, FillEnd = true };
                        // The helper's out value replaces the flag taken from the first image.
                        imagesBottomY = imageMosaicHelper.SetMosaicProductImagesContent(formObject, _images, pdfColors, imagesBottomY, firstColumnWidth, contentHeight, out include_has_dimensions_label);
                    }
                    if (!string.IsNullOrEmpty(alertMessage) && include_has_dimensions_label)
                        formObject.Graphics.DrawString(alertMessage, defaultRowFont, lightBrush, marginLeft, imagesBottomY);
                }

                // The sublabel is drawn at the top of the right column without a page-break check,
                // followed by a 0.8-point gap.
                PdfFormattedContent formattedSubLabelContent = PDFGeneratorHelper.GetTextFormattedContent(p.Sublabel, lightBrush, defaultRowFont, false, 1.5f);
                formattedSubLabelContent.Wrap(columnRightWidth);
                formObject.Graphics.DrawFormattedContent(formattedSubLabelContent, rightColumnStart, topY);
                add((float)formattedSubLabelContent.Height + 0.8f);

                int listMode = 0;

                // The label goes through the helpers that enforce 150 characters and flatten
                // lists, and is drawn one paragraph at a time so a page break can fall between
                // paragraphs.
                foreach (PdfFormattedParagraph pg in PDFGeneratorHelper.ConvertHtmlToFormattedContent(PDFGeneratorHelper.FlattenLists(PDFGeneratorHelper.Enforce150Characters(p.Label)), defaultRowFont, defaultFontColor, PDFGeneratorHelper.ParagraphAlignment.Left, 1.5f, true, ref listMode, spacing: 2.5f).Paragraphs)
                {
                    PdfFormattedContent paragraphFormattedContent = new PdfFormattedContent();
                    paragraphFormattedContent.Paragraphs.Add(pg);
                    wrapAndAdd(paragraphFormattedContent, columnRightWidth);
                    formObject.Graphics.DrawFormattedContent(paragraphFormattedContent, rightColumnStart, topY);
                    add((float)paragraphFormattedContent.Height);
                }

                // Reset so list state from the label does not carry into the description.
                listMode = 0;
                PdfFormattedContent formattedContent = PDFGeneratorHelper.ConvertHtmlToFormattedContent(PDFGeneratorHelper.FlattenLists(PDFGeneratorHelper.Enforce150Characters(p.Description)), defaultRowFont, defaultFontColor, PDFGeneratorHelper.ParagraphAlignment.Left, 1.5f, true, ref listMode, spacing: 2.5f);
                // The whole description is wrapped once so its total Height is available to the
                // spacing step below.
                formattedContent.Wrap(columnRightWidth);

                foreach (PdfFormattedParagraph pg in formattedContent.Paragraphs)
                {
                    PdfFormattedContent paragraphFormattedContent = new PdfFormattedContent();
                    paragraphFormattedContent.Paragraphs.Add(pg);
                    wrapAndAdd(paragraphFormattedContent, columnRightWidth);
                    formObject.Graphics.DrawFormattedContent(paragraphFormattedContent, rightColumnStart, topY);
                    add((float)paragraphFormattedContent.Height);
                }

                if (showPrice)
                {
                    // A 26.08-point gap, a light rule across the column, then 12 points before the
                    // prices.
                    add(26.08f);
                    formObject.Graphics.DrawLine(new PdfPen(PdfRgbColor.LightGray, 0.5f), rightColumnStart, topY, rightColumnStart + columnRightWidth, topY);
                    add(12);
                    if (p.TotalPriceInformation != null && p.TotalPriceInformation.Length > 0)
                    {
                        PdfBrush darkBrush = new PdfBrush(defaultFontColor);
                        foreach (PDFTotalPriceInfoEntry totalPriceInfo in p.TotalPriceInformation)
                        {
                            // Entries without a label use the light brush.
                            PdfBrush textBrush = string.IsNullOrEmpty(totalPriceInfo.Label) ? lightBrush : darkBrush;
                            PdfFormattedContent formattedFinishContent = PDFGeneratorHelper.GetTextFormattedContent(totalPriceInfo.Value, textBrush, defaultRowFont, true, 1.5f);
                            wrapAndAdd(formattedFinishContent, columnRightWidth);
                            // Values start 100 points into the column, leaving that space for the
                            // label drawn on the same line.
                            formObject.Graphics.DrawFormattedContent(formattedFinishContent, rightColumnStart + 100, topY, columnRightWidth - 100, 20);

                            if (!string.IsNullOrEmpty(totalPriceInfo.Label))
                            {
                                PdfFormattedContent formattedLabelContent = PDFGeneratorHelper.GetTextFormattedContent(totalPriceInfo.Label, textBrush, defaultRowFont, false, 1.5f);
                                formattedLabelContent.Wrap(columnRightWidth);
                                formObject.Graphics.DrawFormattedContent(formattedLabelContent, rightColumnStart, topY, columnRightWidth - 100, 20);
                            }

                            // Each entry moves topY down by its value's height only.
                            add((float)formattedFinishContent.Height);
                        }
                    }
                    else
                    {
                        // Unlike Translate, a missing entry falls back to "Price" rather than the key.
                        string label = Translations != null && Translations.ContainsKey("price_label") ? Translations["price_label"] : "Price";
                        // With no price entries, one line shows the price_label translation and
                        // the totalPrice value.
                        PdfFormattedContent formattedFinishContent = PDFGeneratorHelper.GetTextFormattedContent(totalPrice, new PdfBrush(defaultFontColor), defaultRowFont, true, 1.5f);
                        wrapAndAdd(formattedFinishContent, columnRightWidth);
                        formObject.Graphics.DrawString(label, defaultRowFont, new PdfBrush(defaultFontColor), rightColumnStart, topY);
                        formObject.Graphics.DrawFormattedContent(formattedFinishContent, rightColumnStart + 100, topY, columnRightWidth - 100, 20);
                    }
                }
                // Products other than the last get space below them equal to the description
                // height plus 24, so a 120-point description adds 144 points.
                if (!isLast)
                {
                    add((float)formattedContent.Height + 24);
                }
                // Appends the last form, including one started at a page break.
                document.AddContent(new PdfFlowFormXObjectContent(formObject) { Background = new PdfBrush(productBackgroundColor) });
            }
            catch (Exception ex)
            {
                // A product that cannot be laid out fails the whole sheet rather than being left out.
                throw;
            }
        }
    }
}
