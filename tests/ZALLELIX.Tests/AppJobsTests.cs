/*
 * Drives the app's jobs end to end through one shared AppHarness. Each test builds a JSON request
 * with Msg and sends it with Post, which returns the reply, or with PostOnly. Other tests act
 * through URLs, intents or UI actions instead. They then check the reply, files under the external
 * storage folder, or recorded outputs such as intents, script pushes and label text. Expect takes
 * a harness mark before acting, so only outputs produced after the action can match. The tests
 * share the "app" collection, so they run one at a time against the same app and storage folder,
 * and several rewrite shared files such as /img/a.png before use.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Unity;
using Xunit;
using ZALLELIX.Core;

namespace ZALLELIX.Tests
{
    /// <summary>The app's jobs driven through the app on the Android stand-in, as the host does.</summary>
    [Collection("app")]
    public class AppJobsTests
    {
        /// <summary>
        /// Harness shared by every test in the "app" collection; it is passed in through the
        /// constructor, so any state a test changes (activity, keyboard, theme) carries over to the
        /// next test.
        /// </summary>
        readonly AppHarness app;
        /// <summary>
        /// Resolved on every use; request paths such as "/fa/a.txt" name files under this folder,
        /// which is why the checks combine Root with the same relative parts.
        /// </summary>
        static string Root => WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder();
        /// <summary>
        /// The UTF-8 bytes of "hello" in Base64, used wherever a request needs Base64 content that
        /// should decode back to "hello".
        /// </summary>
        static readonly string B64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("hello"));

        public AppJobsTests(AppHarness app) => this.app = app;

        /// <summary>
        /// The arguments text is inserted raw and unquoted, so callers pass a JSON object, a quoted
        /// JSON string such as "\"enter\"", or null to leave the key out; for example Msg(1, "fs",
        /// "size", "{}") gives {"id":1,"type":"fs","action":"size","arguments":{}}. No value is
        /// escaped, so type and action must not contain quotes.
        /// </summary>
        static string Msg(int id, string type, string action, string arguments = null)
            => $"{{\"id\":{id},\"type\":\"{type}\",\"action\":\"{action}\"" + (arguments != null ? ",\"arguments\":" + arguments : "") + "}";

        /// <summary>Runs what the test does and waits for an output of the kind that contains the text.</summary>
        string Expect(Action act, string kind, string contains, int timeoutMs = 10000)
        {
            // The mark is taken before acting, so outputs left over from earlier tests cannot
            // satisfy the wait.
            int mark = app.Mark();
            act();
            var hit = app.WaitOutput(mark, kind, t => t.Contains(contains), timeoutMs);
            // On a miss, the failure text lists every non-log output seen since the mark, to show
            // what arrived instead.
            Assert.True(hit != null, $"no [{kind}] with '{contains}'; got: " + string.Join(" | ", app.Outputs(mark).Where(o => o.Kind != "log").Select(o => o.Kind + ": " + o.Text)));
            return hit;
        }

        /// <summary>
        /// Creates the parent folder if needed, fills a width by height bitmap with red and
        /// overwrites any existing file with its PNG encoding.
        /// </summary>
        static void Png(string path, int width, int height)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(SKColors.Red);
            using var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(path, data.ToArray());
        }

        [Fact]
        public void HostInfoDescribesTheApp()
        {
            // The app_info reply reports the platform, the URL scheme, the API major version and
            // the start URL, which must equal WebApp.ServiceUrl.
            var data = app.Post(Msg(101, "information", "app_info"))["data"];
            Assert.Equal("android", (string)data["app_platform"]);
            Assert.Equal("sample.pfx", (string)data["app_protocol"]);
            Assert.Equal(1, (int)data["api_version"]["major"]);
            Assert.Equal(WebApp.ServiceUrl, (string)data["initialization_url"]);
        }

        [Fact]
        public void FileApiWritesReadsListsCopiesHashesZipsAndRemoves()
        {
            // Fails the test with the action name and the returned data whenever the reply has
            // error set, so each step below only has to check its result.
            JToken Ok(string action, string args)
            {
                var reply = app.Post(Msg(110, "fs", action, args));
                Assert.False((bool)reply["error"], action + ": " + reply["data"]);
                return reply["data"];
            }
            Ok("write_file", "{\"path\":\"/fa/a.txt\",\"data\":\"hello\"}");
            // An offset of 1 and a size of 3 over "hello" select characters 1 to 3, giving "ell".
            Assert.Equal("ell", (string)Ok("read_file", "{\"path\":\"/fa/a.txt\",\"offset\":1,\"size\":3}"));
            // Open returns a descriptor string, and the base64 converter makes the following write
            // decode its data, so b.txt receives the 5 bytes of "hello".
            var fd = (string)Ok("open", "{\"path\":\"/fa/b.txt\",\"mode\":\"w\",\"converter\":\"base64\"}");
            // Descriptor calls still carry a "path" field; the descriptor, not the path, picks the
            // file.
            Ok("write", $"{{\"path\":\"/\",\"descriptor\":\"{fd}\",\"data\":\"{B64}\"}}");
            Ok("close", $"{{\"path\":\"/\",\"descriptor\":\"{fd}\"}}");
            fd = (string)Ok("open", "{\"path\":\"/fa/b.txt\",\"mode\":\"r\"}");
            // A size of 100 is larger than the file, and the read returns all 5 characters.
            Assert.Equal("hello", (string)Ok("read", $"{{\"path\":\"/\",\"descriptor\":\"{fd}\",\"size\":100}}"));
            Ok("close", $"{{\"path\":\"/\",\"descriptor\":\"{fd}\"}}");
            Assert.Equal(5, (int)Ok("size", "{\"path\":\"/fa/b.txt\"}"));
            Ok("copy", "{\"path\":\"/\",\"source\":\"/fa/b.txt\",\"destination\":\"/fa/sub/c.txt\"}");
            // With maxdepth 2, names come back relative to /fa/, and folders end in "/"; the names
            // are sorted ordinally because the reply's order is not part of the contract being
            // tested.
            Assert.Equal(new[] { "a.txt", "b.txt", "sub/", "sub/c.txt" }, Ok("list", "{\"path\":\"/fa/\",\"maxdepth\":2}").Select(t => (string)t).OrderBy(s => s, StringComparer.Ordinal));
            var hash = Ok("hash", "{\"type\":\"md5\",\"paths\":[\"/fa/sub/c.txt\"]}")[0];
            // Convert.ToHexString gives uppercase hex, so the reply's hash is upper-cased before
            // comparing.
            Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("hello"))), ((string)hash["hash"]).ToUpperInvariant());
            Ok("zip", "{\"src\":\"/fa/\",\"target\":\"/fz/fa.zip\"}");
            // Zipping /fa/ and unzipping into /fu/ must keep the subfolder; the check reads
            // sub/c.txt straight from disk.
            Ok("unzip", "{\"src\":\"/fz/fa.zip\",\"target\":\"/fu/\"}");
            Assert.Equal("hello", File.ReadAllText(Path.Combine(Root, "fu", "sub", "c.txt")));
            Ok("remove", "{\"path\":\"/fa/b.txt\"}");
            Assert.False(File.Exists(Path.Combine(Root, "fa", "b.txt")));
        }

        [Fact]
        public void PageMessagesPostedTogetherRunInTheirOrder()
        {
            // The mark comes first so that the three replies below can be picked out of the script
            // outputs.
            int mark = app.Mark();
            var view = app.OnUi(app.PageView);
            // The three messages go to the page bridge back to back without waiting; the second
            // appends (mode "a"), so the read returns "hello world" only if they are handled in
            // the order posted.
            view.CallJavascriptInterface("droid", "postMessage", Msg(111, "fs", "write_file", "{\"path\":\"/order.txt\",\"data\":\"hello\"}"));
            view.CallJavascriptInterface("droid", "postMessage", Msg(112, "fs", "write_file", "{\"path\":\"/order.txt\",\"data\":\" world\",\"mode\":\"a\"}"));
            view.CallJavascriptInterface("droid", "postMessage", Msg(113, "fs", "read_file", "{\"path\":\"/order.txt\"}"));
            Assert.Equal("hello world", (string)app.WaitMessage(mark, m => (int?)m["id"] == 113)?["data"]);
            // Replies reach the page as script outputs; they are filtered to ids 111 to 113 so
            // that other pushes don't affect the order check.
            Assert.Equal(new int?[] { 111, 112, 113 }, app.Outputs(mark, "script").Select(o => (int?)AppHarness.Message(o.Text)?["id"]).Where(id => id is >= 111 and <= 113));
        }

        /// <summary>
        /// Each row gives how the item is sent ("post" becomes the share decode action, "message"
        /// is sent as is, "url" is opened as a link), the input with a literal B64 placeholder, and
        /// the output kind and text expected.
        /// </summary>
        [Theory]
        [InlineData("post", "{\"content\":\"B64\",\"filename\":\"s.pdf\",\"mimetype\":\"application/pdf\"}", "intent", "SEND type=application/pdf android.intent.extra.STREAM=content://")]
        [InlineData("message", "{\"content\":\"hi there\"}", "intent", "SEND type=text/plain flags=NewTask android.intent.extra.TEXT=hi there")]
        [InlineData("post", "{\"content\":\"B64\",\"filename\":\"s.html\",\"mimetype\":\"text/html\"}", "intent", "SEND type=text/html flags=GrantReadUriPermission android.intent.extra.STREAM=content://")]
        [InlineData("url", "share://?mimetype=image/png&filename=s.png&content=B64", "intent", "CHOOSER flags=GrantReadUriPermission, NewTask android.intent.extra.INTENT=Intent { android.intent.action.SEND type=image/*")]
        [InlineData("url", "gallery://?mimetype=image/png&filename=g.png&save=true&content=B64", "media-scan", "/Pictures/g")]
        [InlineData("url", "clipboard://?mimetype=text/plain&filename=c.txt&content=B64", "clipboard", "hello")]
        public void ShareHandsTheItemToTheSystem(string how, string input, string kind, string expected)
        {
            // Fills in the Base64 of "hello" wherever a row says B64.
            input = input.Replace("B64", B64);
            Expect(() =>
            {
                // Taken reports that the app handled the URL itself; for posted shares, the reply
                // must have no error.
                if (how == "url") Assert.True(app.Url(input).Taken);
                else Assert.False((bool)app.Post(Msg(120, "share", how == "post" ? "decode" : how, input))["error"]);
            }, kind, expected);
        }

        [Fact]
        public void ShareUrlWithAFileNameOutsideTheFolderIsRejected()
        {
            int mark = app.Mark();
            // The file name climbs out of the share folder with "../"; the URL is still taken but
            // must produce nothing.
            Assert.True(app.Url("share://?mimetype=image/png&filename=../../evil.png&content=" + B64).Taken);
            // Settle lets pending work finish, so the absence checks below are meaningful.
            app.Settle();
            Assert.Empty(app.Outputs(mark, "intent"));
            Assert.False(File.Exists(Path.Combine(app.DataDir, "evil.png")));
        }

        [Fact]
        public void PdfViewerSharesTheShownFileFromItsMenu()
        {
            // A file with just the "%PDF" header is enough to open the viewer.
            File.WriteAllText(Path.Combine(Root, "menu.pdf"), "%PDF");
            app.Post(Msg(125, "appaction", "preview", "{\"index\":0,\"files\":[{\"url\":\"/menu.pdf\",\"mimetype\":\"application/pdf\",\"title\":\"menu\"}]}"));
            // Polls on the UI thread for up to 5 seconds until the PDF viewer is the current
            // activity.
            Assert.True(SpinWait.SpinUntil(() => app.OnUi(() => app.Current is ZALLELIX.Android.PDFViewerActivity), 5000));
            // The viewer shares the copy in the PDF cache folder, so the intent must name that
            // path, ending with " }".
            var file = Path.Combine(WebApp.Container.Resolve<IFileService>().GetPDFCacheExternalStorageFolder(), "menu.pdf");
            var intent = Expect(() => Assert.True(app.OnUi(() => global::Android.Runtime.AndroidHost.Tap("Share with"))), "intent", "CHOOSER");
            Assert.Contains("INTENT=Intent { android.intent.action.SEND type=application/pdf android.intent.extra.STREAM=content://", intent);
            Assert.Contains(file + " }", intent);
            // Going back must return to a resumed MainActivity so the following tests start from
            // the main page.
            app.Back();
            Assert.True(SpinWait.SpinUntil(() => app.OnUi(() => app.Current is ZALLELIX.Android.MainActivity && app.Current.LifecycleState == "Resumed"), 5000));
        }

        [Fact]
        public void MailComposesFromMessageLinkPackageAndMailto()
        {
            File.WriteAllText(Path.Combine(Root, "m.txt"), "att");
            // The second attachment points outside the storage folder; the mail intent must keep
            // m.txt and drop outside.txt.
            Expect(() => app.PostOnly(Msg(130, "appaction", "compose_mail", "{\"recipients\":\"a@b.example\",\"subject\":\"Subj\",\"body\":\"Body\",\"html\":false,\"attachments\":[{\"path\":\"/m.txt\"},{\"path\":\"/../outside.txt\"}]}")),
                "intent", "SEND_MULTIPLE type=message/rfc822");
            // Outputs(0, ...) spans the whole run; the last intent is the mail intent that Expect
            // just matched.
            var mail = app.Outputs(0, "intent").Last().Text;
            Assert.Contains("android.intent.extra.SUBJECT=Subj", mail);
            Assert.Contains("m.txt", mail);
            Assert.DoesNotContain("outside.txt", mail);

            // Builds a mail package in memory: export.json names the subject, a body file and the
            // attachments.
            using var zip = new MemoryStream();
            // leaveOpen is true so the stream survives the archive; the archive must be disposed
            // before ToArray so the zip directory is written.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                void Add(string name, string text) { using var w = new StreamWriter(archive.CreateEntry(name).Open()); w.Write(text); }
                Add("export.json", "{\"subject\":\"Pkg\",\"body\":{\"path\":\"body.txt\",\"as_html\":false},\"attachments\":[{\"path\":\"list.csv\"}]}");
                Add("body.txt", "package body");
                Add("list.csv", "a;b");
            }
            // The package travels Base64-encoded in the raw parameter; the intent must use its
            // subject, the text of body.txt and the list.csv attachment.
            var package = Expect(() => Assert.True(app.Url("mail-link://?raw=" + Convert.ToBase64String(zip.ToArray())).Taken), "intent", "android.intent.extra.SUBJECT=Pkg");
            Assert.Contains("android.intent.extra.TEXT=package body", package);
            Assert.Contains("list.csv", package);
            // A plain mailto link becomes a VIEW intent with the same data.
            Expect(() => Assert.True(app.Url("mailto:a@b.example").Taken), "intent", "VIEW data=mailto:a@b.example");
        }

        /// <summary>
        /// Source a.png is 40x20. Cropping 4+6 columns and 2+3 rows leaves 30x15; scaling gives the
        /// requested 10x8; merging a.png with the 30x15 b.png is expected to give 30x15.
        /// </summary>
        [Theory]
        [InlineData("crop_image", "{\"source\":\"/img/a.png\",\"destination\":\"/img/crop.png\",\"margins\":{\"top\":2,\"bottom\":3,\"left\":4,\"right\":6}}", "crop.png", 30, 15)]
        [InlineData("scale_image", "{\"source\":\"/img/a.png\",\"destination\":\"/img/scale.png\",\"dimensions\":{\"width\":10,\"height\":8}}", "scale.png", 10, 8)]
        [InlineData("merge_images", "{\"paths\":[\"/img/a.png\",\"/img/b.png\"],\"target\":\"/img/merge.jpg\"}", "merge.jpg", 30, 15)]
        public void ImageOpsWriteTheResultAndReplyLater(string action, string args, string target, int width, int height)
        {
            Png(Path.Combine(Root, "img", "a.png"), 40, 20);
            Png(Path.Combine(Root, "img", "b.png"), 30, 15);
            // The result file is only read after the reply arrives, so the reply must follow the
            // write.
            var reply = app.Post(Msg(140, "appaction", action, args));
            Assert.False((bool)reply["error"], reply.ToString());
            using var result = SKBitmap.Decode(Path.Combine(Root, "img", target));
            Assert.Equal((width, height), (result.Width, result.Height));
            // Only crop and scale are checked for result_size in their reply.
            if (action != "merge_images") Assert.Equal(width, (int)reply["data"]["result_size"]["width"]);
        }

        [Fact]
        public void MergeAndCropOverALargerTargetLeaveOnlyTheNewPicture()
        {
            Png(Path.Combine(Root, "img", "a.png"), 40, 20);
            Png(Path.Combine(Root, "img", "b.png"), 30, 15);
            // Runs the action with TARGET replaced and returns the bytes written to that file.
            byte[] Write(string action, string args, string target)
            {
                Assert.False((bool)app.Post(Msg(141, "appaction", action, args.Replace("TARGET", target)))["error"]);
                return File.ReadAllBytes(Path.Combine(Root, "img", target));
            }
            foreach (var (action, args) in new[] { ("merge_images", "{\"paths\":[\"/img/a.png\",\"/img/b.png\"],\"target\":\"/img/TARGET\"}"),
                                                   ("crop_image", "{\"source\":\"/img/a.png\",\"destination\":\"/img/TARGET\",\"margins\":{\"top\":2,\"bottom\":3,\"left\":4,\"right\":6}}") })
            {
                // File.Delete does not throw on a missing file, so new.png is written fresh on
                // each pass.
                File.Delete(Path.Combine(Root, "img", "new.png"));
                // old.png is 100000 zero bytes, larger than any result here; matching bytes prove
                // the overwrite left no tail of the old content.
                File.WriteAllBytes(Path.Combine(Root, "img", "old.png"), new byte[100000]);
                Assert.Equal(Write(action, args, "new.png"), Write(action, args, "old.png"));
            }
        }

        [Fact]
        public void ExcelEditingInsertsTheImage()
        {
            // Builds the smallest valid workbook: one sheet named "S" with empty SheetData.
            var path = Path.Combine(Root, "x", "book.xlsx");
            Png(Path.Combine(Root, "x", "pic.png"), 64, 32);
            using (var doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var book = doc.AddWorkbookPart();
                book.Workbook = new Workbook();
                var sheet = book.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new Worksheet(new SheetData());
                book.Workbook.AppendChild(new Sheets()).Append(new Sheet { Id = book.GetIdOfPart(sheet), SheetId = 1, Name = "S" });
            }
            // Asks for the image at row 2, column 1, bounded to 100x60.
            var reply = app.Post(Msg(150, "appaction", "xlsx_editing", "{\"xlsx_file\":\"/x/book.xlsx\",\"images\":[{\"path\":\"/x/pic.png\",\"row\":2,\"col\":1,\"maxwidth\":100,\"maxheight\":60}]}"));
            Assert.False((bool)reply["error"]);
            using var edited = SpreadsheetDocument.Open(path, false);
            // The edit must add a drawings part to the sheet holding exactly one image part.
            var drawing = edited.WorkbookPart.WorksheetParts.First().DrawingsPart;
            Assert.NotNull(drawing);
            Assert.Single(drawing.ImageParts);
        }

        [Fact]
        public void ExcelEditingAnchorsTheImageAtARowThatHasNoCells()
        {
            var path = Path.Combine(Root, "x", "rows.xlsx");
            Png(Path.Combine(Root, "x", "pic2.png"), 64, 32);
            using (var doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var book = doc.AddWorkbookPart();
                book.Workbook = new Workbook();
                var sheet = book.AddNewPart<WorksheetPart>();
                // Only rows 1 and 5 exist, so the requested row has no Row element yet.
                sheet.Worksheet = new Worksheet(new SheetData(new Row { RowIndex = 1 }, new Row { RowIndex = 5 }));
                book.Workbook.AppendChild(new Sheets()).Append(new Sheet { Id = book.GetIdOfPart(sheet), SheetId = 1, Name = "S" });
            }
            var reply = app.Post(Msg(151, "appaction", "xlsx_editing", "{\"xlsx_file\":\"/x/rows.xlsx\",\"images\":[{\"path\":\"/x/pic2.png\",\"row\":2,\"col\":1,\"maxwidth\":100,\"maxheight\":60}]}"));
            Assert.False((bool)reply["error"]);
            using var edited = SpreadsheetDocument.Open(path, false);
            var sheetPart = edited.WorkbookPart.WorksheetParts.First();
            // The drawing marker counts rows from zero, so the request's row 2 gives marker "2",
            // which is sheet row 3.
            var anchor = Assert.Single(sheetPart.DrawingsPart.WorksheetDrawing.Elements<DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor>());
            Assert.Equal("2", anchor.FromMarker.RowId.Text);
            // Row 3 is inserted between rows 1 and 5, keeping the rows in index order.
            Assert.Equal(new uint[] { 1, 3, 5 }, sheetPart.Worksheet.GetFirstChild<SheetData>().Elements<Row>().Select(r => r.RowIndex.Value));
            // The new row's height is 60, the request's maxheight.
            Assert.Equal(60, sheetPart.Worksheet.GetFirstChild<SheetData>().Elements<Row>().ElementAt(1).Height.Value);
        }

        [Fact]
        public void WindowControlsChangeTheActivity()
        {
            var activity = (ZALLELIX.Android.MainActivity)app.Current;
            // The window flags are only checked after Settle; the status bar mode is read right
            // after PostOnly.
            app.PostOnly(Msg(160, "appaction", "fullscreen", "\"enter\""));
            app.Settle();
            Assert.True(activity.Window.Flags.HasFlag(global::Android.Views.WindowManagerFlags.Fullscreen));
            app.PostOnly(Msg(161, "appaction", "fullscreen", "\"leave\""));
            app.Settle();
            Assert.False(activity.Window.Flags.HasFlag(global::Android.Views.WindowManagerFlags.Fullscreen));
            app.PostOnly(Msg(162, "appaction", "statusbar", "\"hide\""));
            Assert.Equal(ZALLELIX.Android.MainActivity.StatusBarModes.HiddenByRequest, activity.StatusBarMode);
            app.PostOnly(Msg(163, "appaction", "statusbar", "\"show\""));
            Assert.Equal(ZALLELIX.Android.MainActivity.StatusBarModes.Visible, activity.StatusBarMode);
            // Landscape and "all" show up as Landscape and Sensor orientation outputs.
            Expect(() => app.PostOnly(Msg(164, "appaction", "orientation_mode", "\"landscape\"")), "orientation", "Landscape");
            Expect(() => app.PostOnly(Msg(165, "appaction", "orientation_mode", "\"all\"")), "orientation", "Sensor");
            // Minimize moves the task to the back; Resume then brings the app back for the
            // following tests.
            Expect(() => app.PostOnly(Msg(166, "appaction", "minimize")), "task", "moved to back");
            app.Resume();
        }

        [Fact]
        public void ThemeChangeRecreatesTheMainActivity()
        {
            var before = app.Current;
            // A theme change recreates MainActivity, so the test waits up to 10 seconds for a
            // different, resumed instance.
            Expect(() => app.Post(Msg(170, "appaction", "set_app_theme", "{\"theme\":\"dark\"}")), "theme", "dark");
            Assert.True(SpinWait.SpinUntil(() => app.OnUi(() => app.Current != before && app.Current is ZALLELIX.Android.MainActivity && app.Current.LifecycleState == "Resumed"), 10000));
            before = app.Current;
            // "auto" is reported as following the system theme and also recreates the activity.
            Expect(() => app.Post(Msg(171, "appaction", "set_app_theme", "{\"theme\":\"auto\"}")), "theme", "follow system");
            Assert.True(SpinWait.SpinUntil(() => app.OnUi(() => app.Current != before && app.Current.LifecycleState == "Resumed"), 10000));
        }

        [Fact]
        public void HapticsVibrateAndShutterFlashes()
        {
            // An error haptic maps to the predefined heavy-click vibration.
            Expect(() => app.PostOnly(Msg(180, "appaction", "haptic_feedback", "{\"type\":\"error\"}")), "vibrate", "predefined heavy-click");
            // The splash view is looked up before the flash, so both polls watch the same view,
            // first becoming visible and then gone.
            var splash = app.OnUi(() => app.Current.FindViewById(ZALLELIX.Android.Resource.Id.splashView));
            app.PostOnly(Msg(181, "appaction", "shutter_flash", "{\"mode\":\"black-out\"}"));
            Assert.True(SpinWait.SpinUntil(() => app.OnUi(() => splash.Visibility == global::Android.Views.ViewStates.Visible), 5000));
            Assert.True(SpinWait.SpinUntil(() => app.OnUi(() => splash.Visibility == global::Android.Views.ViewStates.Gone), 5000));
        }

        [Fact]
        public void KeyboardAccessoryButtonsReportTheirTag()
        {
            var keyboard = ((ZALLELIX.Android.MainActivity)app.Current).KeyboardManager;
            keyboard.Enabled = true; // MainActivity keeps the bar off until the manager is enabled
            // One button is given as a [label, tag] pair, with an empty keyboard_tag.
            app.PostOnly(Msg(190, "appaction", "set_keyboard_buttons", "{\"keyboard_tag\":\"\",\"buttons\":[[\"OK\",\"ok-tag\"]]}"));
            var row = app.OnUi(() => (global::Android.Views.ViewGroup)app.Current.FindViewById(ZALLELIX.Android.Resource.Id.input_custom_buttons));
            var button = app.OnUi(() => row.GetChildAt(0));
            Assert.Equal("OK", ((global::Android.Widget.Button)button).Text);
            // The click runs on the UI thread and must push a script naming the button's tag.
            Assert.Contains("accessory_button:ok-tag", Expect(() => app.OnUi(() => button.PerformClick()), "script", "accessory_button"));
            // Turned off again so later tests see the keyboard bar off.
            keyboard.Enabled = false;
        }

        [Fact]
        public void KeyboardShownAsksThePageWhereTheFocusedInputIsAndHiddenDoesNot()
        {
            // Sets the simulated keyboard height on the UI thread; 0 means hidden.
            void Keyboard(int height) => app.OnUi(() => global::Android.Runtime.AndroidHost.Keyboard(height));
            Expect(() => Keyboard(800), "script", "document.activeElement");
            int mark = app.Mark();
            Keyboard(0);
            app.Settle();
            // Hiding the keyboard must not ask the page for the focused input.
            Assert.DoesNotContain(app.Outputs(mark, "script"), o => o.Text.Contains("document.activeElement"));
            Expect(() => Keyboard(800), "script", "document.activeElement"); // shown again after the hide
            // Leaves the keyboard hidden for the following tests.
            Keyboard(0);
        }

        [Theory]
        [InlineData("url", "external://https%3A%2F%2Fexample.org%2Fext", "load", "https://example.org/ext")]
        [InlineData("window", "tel:123", "intent", "VIEW data=tel:123")]
        [InlineData("window", "https://example.org/new", "intent", "VIEW data=https://example.org/new")]
        [InlineData("tab", "https://example.org/tab", "intent", "VIEW data=https://example.org/tab android.support.customtabs.extra.SESSION")]
        public void LinksOpenWhereTheyBelong(string how, string url, string kind, string expected)
        {
            Expect(() =>
            {
                if (how == "url") Assert.True(app.Url(url).Taken);
                else if (how == "window") app.OpenWindow(url);
                else app.PostOnly(Msg(200, "appaction", "SFSafariViewController", "\"" + url + "\""));
            }, kind, expected);
        }

        [Fact]
        public void BackKeyAndLifecycleArePushedToThePage()
        {
            // The back key and pause/resume are pushed to the page as scripts carrying these
            // actions and arguments.
            Expect(app.Back, "script", "\"arguments\":\"back_pressed\"");
            Expect(app.Pause, "script", "\"action\":\"synchronize\",\"arguments\":\"background\"");
            Expect(app.Resume, "script", "\"action\":\"synchronize\",\"arguments\":\"foreground\"");
        }

        [Fact]
        public void DeepLinksLoadTheUrlOrKeepTheLaunchArguments()
        {
            // A deep link whose url parameter is a service host loads that URL.
            Expect(() => app.Intent("android.intent.action.VIEW", "sample.pfx://?url=https%3A%2F%2Fbox.service.example%2Fdeep"), "load", "https://box.service.example/deep");
            app.Intent("android.intent.action.VIEW", "sample.pfx://?url=https%3A%2F%2Fexample.org%2F"); // not one of the app's sites
            // A host that only starts with the service name is rejected as well, so CustomUrl
            // keeps the first deep link.
            app.Intent("android.intent.action.VIEW", "sample.pfx://?url=https%3A%2F%2Fbox.service.example.other.org%2F");
            Assert.Equal("https://box.service.example/deep", WebApp.CustomUrl);
            // A launch argument reloads the page and is then reported as initialization_argument.
            Expect(() => app.Intent("android.intent.action.VIEW", "sample.pfx://?launch=abc"), "load", "(reload)");
            Assert.Equal("abc", (string)app.Post(Msg(210, "information", "app_info"))["data"]["initialization_argument"]);
        }

        [Fact]
        public void InitializationMessagesGoToTheSplashLabel()
        {
            WebApp.IsInitialized = false; // as before the page reported "finished"
            // While not initialized, update and progress messages set the splash label; "finished"
            // marks the app initialized.
            Expect(() => app.PostOnly(Msg(0, "initialization", "update", "{\"message\":\"Updating\"}")), "text", "messageTextView: Updating");
            Expect(() => app.PostOnly(Msg(0, "initialization", "progress-message", "{\"message\":\"Loading 50%\"}")), "text", "messageTextView: Loading 50%");
            app.PostOnly(Msg(0, "initialization", "finished"));
            Assert.True(WebApp.IsInitialized);
        }

        /// <summary>
        /// Rows with a null message only require the error flag; the others also require the exact
        /// reply text.
        /// </summary>
        [Theory]
        [InlineData("fs", "read_file", "{\"path\":\"/nothing/here.txt\"}", null)]
        [InlineData("fs", "read_file", "{\"path\":\"/Upper/a.txt\"}", "Incorrect path /Upper/a.txt")]
        [InlineData("fs", "remove", "{\"path\":\"/\"}", null)]
        [InlineData("fs", "copy", "{\"path\":\"\",\"source\":\"/img/a.png\",\"destination\":\"/../a.png\"}", "Incorrect path /../a.png")]
        [InlineData("fs", "hash", "{\"type\":\"sha1\",\"paths\":[\"/a.txt\"]}", "unsupported hash algorythm 'sha1'")]
        [InlineData("fs", "unzip", "{\"src\":\"/none.zip\",\"target\":\"/u2/\"}", null)]
        [InlineData("share", "decode", "{\"filename\":\"a.txt\"}", "Request type:share;Message:Missing content value;")]
        [InlineData("share", "decode", "{\"content\":\"aGk=\"}", "Request type:share;Message:Missing filename value;")]
        [InlineData("appaction", "crop_image", "{\"source\":\"/img/none.png\",\"destination\":\"/img/c2.png\",\"margins\":{}}", null)]
        [InlineData("appaction", "merge_images", "{\"paths\":[\"/img/a.png\",\"/img/sq.png\"],\"target\":\"/img/m2.png\"}", "Can't have pictures in mixed portrait/landscape/square format in one merge call!")]
        [InlineData("appaction", "xlsx_editing", "{\"xlsx_file\":\"/x/none.xlsx\",\"images\":[]}", null)]
        [InlineData("appaction", "create_pdf", "{\"path\":\"/../out.pdf\",\"template\":\"productsheet\"}", "Path is outside the storage folder")]
        [InlineData("project", "open", null, "not implemented anymore")]
        public void FailingRequestsGetAnErrorReply(string type, string action, string args, string message)
        {
            // a.png is landscape and sq.png is square, so the merge row mixes formats and fails
            // with that message.
            Png(Path.Combine(Root, "img", "a.png"), 40, 20);
            Png(Path.Combine(Root, "img", "sq.png"), 20, 20);
            var reply = app.Post(Msg(220, type, action, args));
            Assert.True((bool)reply["error"]);
            if (message != null) Assert.Equal(message, (string)reply["data"]);
        }
    }
}
