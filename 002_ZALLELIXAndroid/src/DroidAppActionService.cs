/*
 * Implements the Android side of the app-action interface: each method turns a request from the
 * web app into a call on the MainActivity instance, its AR controller, the login provider, system
 * services or the file system. Many calls return nothing and swallow their exceptions. The image
 * methods (merge, crop, scale) throw on failure instead, and when given a reply id other than -1
 * they answer the JavaScript side with a JSResponse once the output file is written. File
 * arguments are page-relative paths: their first character is stripped, and PathInFolder confines
 * them to the external files folder. Status-bar, orientation and theme state live on MainActivity
 * and AppCompatDelegate, not in this class. Turning debug tools on through ShowNativeDebug lets
 * debug flags short-circuit the AR support check, the shutter flash and image merging.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using ZALLELIX.Core;
using ZALLELIX.Android.Utils.NativeDebug;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Support.CustomTabs;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Media;
using Android.Provider;
using Android.Net;
using Google.AR.Core;
using Plugin.CurrentActivity;
using Unity;
using Path = System.IO.Path;

namespace ZALLELIX.Android
{
    /// <summary>
    /// Holds no state of its own apart from the lazily created custom-tabs manager; every other
    /// call reads or writes state on MainActivity, the login provider or static helpers.
    /// </summary>
    public class DroidAppActionService : IAppActionService
    {
        /// <summary>
        /// Created on the first OpenSFSafariViewController call and reused afterwards, so it stays
        /// bound to whichever MainActivity instance existed at that moment.
        /// </summary>
        CustomTabsActivityManager hostedManager;

        /// <summary>
        /// String arguments sent by the page; the switch statements below match them exactly and
        /// case-sensitively, and any other value falls to a default branch that changes nothing.
        /// </summary>
        const string ENTER_MODE = "enter";
        const string LEAVE_MODE = "leave";
        const string SHOW_MODE = "show";
        const string HIDE_MODE = "hide";
        const string ROTATION_HIDE = "rotation_hide";
        const string ROTATION_SHOW = "rotation_show";
        const string LIGHT_MODE = "light";
        const string DARK_MODE = "dark";
        const string ALL_MODE = "all";
        const string PORTRAIT_MODE = "portrait";
        const string LANDSCAPE_MODE = "landscape";
        const string ENABLE_MODE = "enable";
        const string DISABLE_MODE = "disable";

        /// <summary>
        /// MoveTaskToBack(true) sends the whole task to the background rather than finishing the
        /// activity, so the app keeps its state; any failure, such as a missing instance, is
        /// ignored.
        /// </summary>
        public void Minimize()
        {
            try
            {
                MainActivity.Instance.MoveTaskToBack(true);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Reads the top of the visible window frame in physical pixels and converts it to
        /// density-independent units. For example, a top of 63 px at density 2.625 gives
        /// Ceiling(24.0) = 24. Returns 0 if the activity or window is unavailable.
        /// </summary>
        public float GetStatusBarHeight()
        {
            try
            {
                Rect rect = new Rect();
                MainActivity.Instance.Window.DecorView.GetWindowVisibleDisplayFrame(rect);
                // Dividing the int by the float density yields a float; the ceiling rounds partial
                // units up before the int cast.
                return (int)Math.Ceiling(rect.Top / Resources.System.DisplayMetrics.Density);
            }
            catch (Exception)
            { }
            return 0;
        }

        public AppVersionArguments GetAppVersion()
        {
            var versionArgs = new AppVersionArguments();
            try
            {
                var applicationContext = Application.Context.ApplicationContext;
                var thePackageInfo = applicationContext.PackageManager.GetPackageInfo(
                    applicationContext.PackageName, 0);
                var version = thePackageInfo.VersionName;
                var versionNumbers = version.Split('.');
                versionArgs.Major = int.Parse(versionNumbers[0]);
                versionArgs.Minor = int.Parse(versionNumbers[1]);
                versionArgs.Patch = int.Parse(versionNumbers[2]);
                versionArgs.Build = int.Parse(versionNumbers[3]);
            }
            catch (Exception)
            { }
            return versionArgs;
        }

        /// <summary>
        /// Returns the raw version name without parsing it, or an empty string if the package
        /// lookup fails.
        /// </summary>
        public string GetAppVersionString()
        {
            try
            {
                var applicationContext = Application.Context.ApplicationContext;
                return applicationContext.PackageManager.GetPackageInfo(
                    applicationContext.PackageName, 0).VersionName;
            }
            catch (Exception)
            { }
            return string.Empty;
        }

        /// <summary>
        /// Starts an Android picker and returns before the user finishes; the chosen file arrives
        /// later through MainActivity's activity-result handling, keyed by ImportFileResultCode and
        /// tagged with the stored ImportFileContext. Only the camera path without permission
        /// returns false; every other path, including one that threw, yields a task that completes
        /// with true.
        /// </summary>
        public Task<bool> ImportFile(ImportFileArguments args)
        {
            try
            {
                var activity = MainActivity.Instance;
                if (activity != null)
                {
                    var chooseFile = new Intent(Intent.ActionGetContent);
                    // Stored on the activity before the intent is launched, so the result handler
                    // can tell which request the returned file belongs to.
                    activity.ImportFileContext = args.Context;

                    if (!string.IsNullOrEmpty(args.Source))
                    {
                        // "gallery" keeps the GET_CONTENT intent but limits it to images; "camera"
                        // replaces the intent entirely with an image capture.
                        if (args.Source == "gallery")
                        {
                            chooseFile.SetType("image/*");
                        }
                        else if (args.Source == "camera")
                        {
                            // The permission request is asynchronous: without the permission the
                            // capture is not launched and the import fails, so the page can ask
                            // again once the user has answered.
                            if (ContextCompat.CheckSelfPermission(MainActivity.Instance,
                                global::Android.Manifest.Permission.Camera) == Permission.Denied)
                            {
                                MainActivity.Instance.RequestPermissions(
                                    new string[] { global::Android.Manifest.Permission.Camera }, 0);
                                return Task.FromResult(false);
                            }
                            // Inserts an empty MediaStore image entry first, so the camera app has
                            // a content URI to write into; the URI is kept on the activity so the
                            // result handler can read the captured picture from it.
                            ContentValues values = new ContentValues();
                            MainActivity.Instance.ImportFileURI = MainActivity.Instance.ContentResolver.Insert(
                                MediaStore.Images.Media.ExternalContentUri, values);
                            chooseFile = new Intent(MediaStore.ActionImageCapture);
                            chooseFile.PutExtra(MediaStore.ExtraOutput, MainActivity.Instance.ImportFileURI);
                        }
                        // Shared by both source branches; an unrecognised source value still
                        // launches the plain GET_CONTENT intent, which has no MIME type set.
                        activity.StartActivityForResult(chooseFile, MainActivity.Instance.ImportFileResultCode);
                    }
                    else
                    {
                        // With no source, any file is offered through a system chooser;
                        // CategoryOpenable restricts it to documents that can be opened as
                        // streams.
                        chooseFile.SetType("application/octet-stream");
                        chooseFile.AddCategory(Intent.CategoryOpenable);
                        chooseFile.SetFlags(ActivityFlags.GrantReadUriPermission);
                        activity.StartActivityForResult(Intent.CreateChooser(
                            chooseFile, "Select a file"), MainActivity.Instance.ImportFileResultCode);
                    }
                }
            }
            catch (Exception)
            { }
            return Task.Factory.StartNew(() =>
            {
                return true;
            });
        }

        public void ResizeScreen(string args)
        {
            try
            {
                var activity = MainActivity.Instance;
                // The flag changes run on the UI thread because window flags may only be changed
                // there; a null or unknown value does nothing.
                switch (args)
                {
                case ENTER_MODE:
                    activity.RunOnUiThread(() =>
                    {
                        activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
                    });
                    break;
                case LEAVE_MODE:
                    activity.RunOnUiThread(() =>
                    {
                        activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
                    });
                    break;
                default:
                    break;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Keeps two hidden states apart so that rotation never overrides an explicit choice.
        /// "rotation_show" restores visibility only if the bar was not hidden on request, and
        /// "rotation_hide" hides it only if it is currently visible. So hide, rotate to landscape,
        /// rotate back leaves it hidden, and show reverts either hidden state. The appearance is
        /// refreshed after every call, even for unknown values.
        /// </summary>
        public void SetStatusbar(string args)
        {
            try
            {
                var activity = MainActivity.Instance;
                switch (args)
                {
                case HIDE_MODE:
                    activity.StatusBarMode = MainActivity.StatusBarModes.HiddenByRequest;
                    break;
                case SHOW_MODE:
                    activity.StatusBarMode = MainActivity.StatusBarModes.Visible;
                    break;
                case ROTATION_SHOW:
                    if (activity.StatusBarMode != MainActivity.StatusBarModes.HiddenByRequest)
                    {
                        activity.StatusBarMode = MainActivity.StatusBarModes.Visible;
                    }
                    break;
                case ROTATION_HIDE:
                    if (activity.StatusBarMode == MainActivity.StatusBarModes.Visible)
                    {
                        activity.StatusBarMode = MainActivity.StatusBarModes.HiddenByRotation;
                    }
                    break;
                default:
                    break;
                }
                activity.UpdateStatusBarAppearance();
            }
            catch (Exception)
            { }
        }

        public void SetStatusbarStyle(string args)
        {
            // Sets the flag to true for "dark" and false for any other value; it is not wrapped in
            // a try, so a null argument throws to the caller.
            MainActivity.Instance.StatusBarIsLight = args.Equals(DARK_MODE);
        }

        public void SetStatusbarColor(string args)
        {
            try
            {
                var activity = MainActivity.Instance;
                // Accepts colours with or without a leading '#': "ff8800" becomes "#ff8800" before
                // parsing.
                string colorHex = args;
                if (!colorHex.StartsWith("#", StringComparison.InvariantCulture))
                {
                    colorHex = "#" + colorHex;
                }

                // Parsing and applying both happen inside the UI-thread callback, followed by an
                // appearance refresh so the rest of the bar's styling is applied again after the
                // colour change.
                activity.RunOnUiThread(() =>
                {
                    activity.Window.SetStatusBarColor(Color.ParseColor(colorHex));
                    activity.UpdateStatusBarAppearance();
                });
            }
            catch (Exception)
            { }
        }

        private static List<ValueTuple<string, string>> PreviewOpenedFiles = new List<ValueTuple<string, string>>();

        /// <summary>
        /// Opens only the entry at the given index: Item1 is passed as the title and Item2 as the
        /// URL to the PDF viewer activity. An out-of-range index or empty collection is caught and
        /// nothing opens.
        /// </summary>
        public void PreviewFiles(ObservableCollection<Tuple<string, string>> files, int index)
        {
            try {
                var activity = MainActivity.Instance;
                var intent = new Intent(Application.Context, typeof(PDFViewerActivity));
                intent.PutExtra("dataUrls", files[index].Item2);
                intent.PutExtra("dataTitles", files[index].Item1);
                activity.StartActivity(intent);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds a file or remote URI for the model and hands it to Google's Scene Viewer in
        /// AR-preferred mode. A path that starts with "/" and has no scheme counts as local to the
        /// external files folder; anything else is parsed as a URL as given. Launching happens
        /// outside the try, so a failure to start the viewer reaches the caller.
        /// </summary>
        public void ARPreview(string modelUrl, double _1, int _2)
        {
            global::Android.Net.Uri remote = null;
            try
            {
                if (!modelUrl.Contains("://") && modelUrl.StartsWith("/"))
                {
                    // handle relative local file resources
                    string file = PathInFolder(WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder(), modelUrl.Substring(1));
                    if (File.Exists(file))
                    {
                        var droidFileService = WebApp.Container.Resolve<IFileService>() as DroidFileService;
                        if (droidFileService != null)
                        {
                            // copy over model file as <externalfolder>/.zallelix.preview.glb
                            string previewFile = Path.Combine(droidFileService.GetExternalStorageFolder(true), ".zallelix.preview.glb");
                            // The model is copied to a fixed file name, so each preview overwrites
                            // the previous copy; the copy is only made when the file service is
                            // the Android implementation.
                            File.WriteAllBytes(previewFile, File.ReadAllBytes(file));

                            // set remote url
                            remote = global::Android.Net.Uri.Parse("file://" + previewFile);
                        }
                    }
                    else
                    {
                        ConsoleMessagesHelper.PrintMessage("[ARPreview] local file " + modelUrl + " does not exist!");
                    }
                }
                else
                {
                    remote = global::Android.Net.Uri.Parse(modelUrl);
                }
            }
            catch (Exception e)
            {
                ConsoleMessagesHelper.PrintMessage("[ARPreview] error preparing preview Url(" + modelUrl + "): " + e.Message);
            }
            // Stays null when the local file is missing or preparation threw, in which case
            // nothing is launched.
            if (remote != null)
            {
                var uri = global::Android.Net.Uri.Parse("https://arvr.google.com/scene-viewer/1.0")
                                            .BuildUpon()
                                            .AppendQueryParameter("file", remote.ToString())
                                            .AppendQueryParameter("mode", "ar_preferred")
                                            .Build();
                var previewIntent = new Intent(Intent.ActionView, uri);
                // Restricting the intent to the ARCore package makes Android route the viewer URL
                // to that app rather than to a browser.
                previewIntent.SetPackage("com.google.ar.core");
                MainActivity.Instance.StartActivity(previewIntent);
            }
        }

        public void ARPreviewEndConfig()
        {
        }

        public void PlayVideo(PlayVideoArguments videoArgs)
        {
            MainActivity.Instance?.PlayVideo(videoArgs);
        }

        public void DismissVideo()
        {
            MainActivity.Instance?.DismissVideo();
        }

        /// <summary>
        /// Opens the URL in a custom tab styled with the app's tint colour and slide animations.
        /// The keep-alive extra asks the tab to keep this app's process alive while it is in front.
        /// </summary>
        public void OpenSFSafariViewController(string url)
        {
            if (hostedManager == null)
                hostedManager = new CustomTabsActivityManager(MainActivity.Instance);

            var intentBuilder = new CustomTabsIntent.Builder(hostedManager.Session);
            intentBuilder.SetShowTitle(true);
            intentBuilder.SetStartAnimations(MainActivity.Instance, Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            intentBuilder.SetExitAnimations(MainActivity.Instance, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
            // TintColour is read as three integer components for red, green and blue.
            intentBuilder.SetToolbarColor(Color.Rgb(WebApp.TintColour.Item1, WebApp.TintColour.Item2, WebApp.TintColour.Item3));
            intentBuilder.EnableUrlBarHiding();

            var customTabsIntent = intentBuilder.Build();
            CustomTabsHelper.AddKeepAliveExtra(MainActivity.Instance, customTabsIntent.Intent);
            customTabsIntent.LaunchUrl(MainActivity.Instance, global::Android.Net.Uri.Parse(url));
        }

        /// <summary>
        /// Runs on the UI thread because it manipulates the login view. On success the callback
        /// passes the redirect URL with a null error to ProcessAuthResponse. Both a reported error
        /// and an exception thrown while starting send the fixed string "--invalid-login-failed--"
        /// together with the message, so the host side can recognise a failed login.
        /// </summary>
        public void AuthenticateUser(string url, string callbackScheme)
        {
            var activity = MainActivity.Instance;
            activity?.EnsureInvokeOnUiThread(() =>
            {
                try
                {
                    activity.SetSplashBGVisible(false);

                    // Dismisses any login view that is still showing before a new login is started
                    // in it.
                    activity.loginView.Dismiss();
                    activity.loginView.RunLogin(url, (resUrl, error) =>
                    {
                        // dismiss web view
                        if (error == null)
                        {
                            // on success error is null
                            ConsoleMessagesHelper.PrintMessage("AuthenticateUser: Passing result of authentication session to WebAppHost..");
                            WebAppHost.Instance.ProcessAuthResponse(resUrl, null);
                        }
                        else
                        {
                            var errMsg = error ?? "";
                            ConsoleMessagesHelper.PrintMessage("AuthenticateUser: session failed with: " + errMsg);
                            WebAppHost.Instance.ProcessAuthResponse("--invalid-login-failed--", errMsg);
                        }
                        // The view is looked up again through MainActivity.Instance, because the
                        // callback may run after the activity instance captured above has been
                        // replaced.
                        MainActivity.Instance?.loginView?.Dismiss();
                    }, false);
                }
                catch (Exception e)
                {
                    ConsoleMessagesHelper.PrintMessage("AuthenticateUser: failed with Exception: $" + e.Message);
                    WebAppHost.Instance.ProcessAuthResponse("--invalid-login-failed--", e.Message);
                }
            });
        }

        /// <summary>
        /// Valid only when both tokens are non-empty. ExpiresIn is the number of whole seconds left
        /// until ExpirationDate, truncated toward zero, for example 90.7 s gives 90. An expired
        /// token yields a negative value.
        /// </summary>
        public AuthInfoData GetAuthInfo()
        {
            var tokenInfo = MainActivity.LoginProvider;
            return new AuthInfoData()
            {
                Valid = !string.IsNullOrEmpty(tokenInfo.AccessToken) && !string.IsNullOrEmpty(tokenInfo.RefreshToken),
                AccessToken = tokenInfo.AccessToken,
                ExpiresIn = (int)(tokenInfo.ExpirationDate - DateTime.Now).TotalSeconds
            };
        }

        public void AuthLogin(bool forceRelogin, Action<AuthInfoData, string> resultCallback)
        {
            // The callback's boolean is ignored; the caller instead receives a fresh GetAuthInfo
            // snapshot taken after login ends, plus the error string.
            MainActivity.LoginProvider.RunLogin(forceRelogin, false, true, (bool _, string error) => {
                resultCallback?.Invoke(GetAuthInfo(), error);
            });
        }

        public void AuthRefresh(bool forceRefresh, Action<AuthInfoData, string> resultCallback)
        {
            // Same login call as AuthLogin, but with the first flag fixed to false and
            // forceRefresh passed in the third position, so this path never forces a new login.
            MainActivity.LoginProvider.RunLogin(false, false, forceRefresh, (bool _, string error) => {
                resultCallback?.Invoke(GetAuthInfo(), error);
            });
        }

        public void AuthLogout()
        {
            MainActivity.LoginProvider.RunLogout();
        }

        public void ClearWebViewCache()
        {
            try
            {
                // Passing true also clears files cached on disk, not only the in-memory cache.
                MainActivity.Instance.webView.ClearCache(true);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Writes the same RequestedOrientation property as SetAutorotate, so whichever of the two
        /// was called last decides; "all" and "enable" both map to Sensor.
        /// </summary>
        public void SetOrientationMode(string args)
        {
            try
            {
                var activity = MainActivity.Instance;
                switch (args)
                {
                case PORTRAIT_MODE:
                    activity.RequestedOrientation = ScreenOrientation.Portrait;
                    break;
                case LANDSCAPE_MODE:
                    activity.RequestedOrientation = ScreenOrientation.Landscape;
                    break;
                case ALL_MODE:
                    activity.RequestedOrientation = ScreenOrientation.Sensor;
                    break;
                default:
                    break;
                }
            }
            catch (Exception)
            { }
        }

        public void SetAutorotate(string args)
        {
            try
            {
                var activity = MainActivity.Instance;
                switch (args)
                {
                case ENABLE_MODE:
                    activity.RequestedOrientation = ScreenOrientation.Sensor;
                    break;
                case DISABLE_MODE:
                    // Locked keeps the orientation the screen has at this moment instead of
                    // choosing one.
                    activity.RequestedOrientation = ScreenOrientation.Locked;
                    break;
                default:
                    break;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The AR methods below look up the activity through CrossCurrentActivity; if the current
        /// activity is not a MainActivity, the cast yields null and the call is silently skipped by
        /// the catch. The actual AR mode change is queued on the UI thread, so the task returned
        /// here completes before it runs.
        /// </summary>
        public Task OpenARViewController()
        {
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;
                activity.RunOnUiThread(activity.EnterARMode);
            }
            catch (Exception)
            { }
            return Task.CompletedTask;
        }

        public void CloseARViewController()
        {
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;
                activity.RunOnUiThread(activity.LeaveARMode);
            }
            catch (Exception)
            { }
        }

        public void PauseARViewController()
        {
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;
                activity.RunOnUiThread(activity.PauseARMode);
            }
            catch (Exception)
            { }
        }

        public void ResumeARViewController()
        {
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;
                activity.RunOnUiThread(activity.ResumeARMode);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A debug flag can force the answer to false. Otherwise any availability that ARCore does
        /// not report as unsupported counts as supported, and any exception counts as unsupported.
        /// </summary>
        public bool IsDeviceARSupport()
        {
            if (DebugTools.Active && DebugTools.Flags.DisableARSupport)
                return false;
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;
                var arCoreApk = ArCoreApk.Instance;
                var availability = arCoreApk.CheckAvailability(activity);

                return !availability.IsUnsupported;
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>
        /// Sets the folder prefix and the relative dump path on the AR controller. If no AR session
        /// is running, no frame will arrive to trigger a dump, so a backup dump of the frozen scene
        /// is sent at once.
        /// </summary>
        public void SetDumpFramePath(string path)
        {
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;

                if (activity != null)
                {
                    activity.ArController.DumpFramePathPrefix = WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder();
                    activity.ArController.DumpFramePath = path;

                    if (!activity.ArController.IsSessionRunning)
                    {
                        ConsoleMessagesHelper.PrintMessage("Sending AR Dump with frozen scene");
                        activity.SendBackupARDump();
                    }
                }
            }
            catch (Exception)
            { }
        }

        public void SetIncludeCameraFrame()
        {
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;
                // The flag is set before the snapshot is requested, so that snapshot already
                // includes the camera frame.
                activity.sendCameraFrameToJS = true;
                activity.SendARSnapshot();
            }
            catch (Exception)
            { }
        }

        public void SetShowFeaturePoints(bool show)
        {
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;
                // One switch controls both the point cloud and plane overlays.
                activity.ArController.ShowPointCloud = show;
                activity.ArController.ShowPlanes = show;
            }
            catch (Exception)
            { }
        }

        public void SetupKeyboardAccessoryButtons(KeyboardAccessoryButtonArguments buttonConfig)
        {
            MainActivity.Instance?.KeyboardManager?.SetupKeyboardAccessoryButtons(buttonConfig);
        }

        public void RunShutterFlash(ShutterModeArguments mode)
        {
            // With the mock debug flag set, the call returns before anything runs, so no flash is
            // shown.
            if (DebugTools.Active && DebugTools.Flags.MockShutterAction)
                return;
            try
            {
                var activity = CrossCurrentActivity.Current.Activity as MainActivity;
                activity.RunShutterFlash(mode.Mode);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Stretches every source image over one canvas, drawn in list order so later images cover
        /// earlier ones, and writes the result to Target. All paths and the target lose their first
        /// character and must resolve inside the external files folder. Images must share one
        /// orientation class, otherwise an ArgumentException is thrown. An empty path list leaves
        /// the base size at zero and throws as well.
        /// </summary>
        public void MergeImages(MergeImagesArguments args, int replyId = -1)
        {
            // Debug mock: copies the first source file byte for byte to the target and replies as
            // if a merge had taken place.
            if (DebugTools.Active && DebugTools.Flags.MockMergeAction)
            {
                var sharedPath = WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder();
                var srcFile = PathInFolder(sharedPath, args.Paths[0].Substring(1));
                var destFile = PathInFolder(sharedPath, args.Target.Substring(1));
                File.WriteAllBytes(destFile, File.ReadAllBytes(srcFile));
                if (replyId != -1)
                {
                    WebApp.SendToJS(new JSResponse()
                    {
                        TransactionId = replyId,
                        Type = "reply",
                        Error = false,
                        Data = string.Empty
                    });
                }
            }
            else
            {
                // determine portrait/landscape/square format
                var formats = new bool[3];
                // Going by the code, slot 0 ends up holding the decoded image with the smallest
                // height, slot 1 the one with the smallest width, and slot 2 the smallest square,
                // each across all images of the call.
                var baseMeasures = new Bitmap[3]; //[0] portrait/square height, [1] landscape/square width, [2] smallest square

                // build list of source images
                var bitmaps = new List<Bitmap>();
                foreach (var fromImage in args.Paths)
                {
                    try
                    {
                        var sharedPath = WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder();
                        var sourcePath = PathInFolder(sharedPath, fromImage.Substring(1));
                        var b = BitmapFactory.DecodeFile(sourcePath);
                        if (b == null)
                        {
                            throw new ArgumentException("Input path invalid: " + sourcePath);
                        }
                        // formats[0] marks a wider-than-tall image, formats[1] a taller-than-wide
                        // one and formats[2] a square one.
                        formats[0] |= (b.Width > b.Height);
                        formats[1] |= (b.Width < b.Height);
                        formats[2] |= (b.Width == b.Height);
                        if (baseMeasures[0] == null || (baseMeasures[0] != null && baseMeasures[0].Height > b.Height))
                            baseMeasures[0] = b;
                        if (baseMeasures[1] == null || (baseMeasures[1] != null && baseMeasures[1].Width > b.Width))
                            baseMeasures[1] = b;
                        if (b.Width == b.Height)
                        {
                            if (baseMeasures[2] == null || (baseMeasures[2] != null && baseMeasures[2].Width > b.Width))
                                baseMeasures[2] = b;
                        }
                        bitmaps.Add(b);
                    }
                    catch (Exception e) when (e is OutOfMemoryException || e is FileNotFoundException || e is ArgumentException)
                    {
                        // Decode failures, memory errors and path errors, including the
                        // null-decode and path-outside-folder cases, all reach the caller as one
                        // ArgumentException naming the page path.
                        throw new ArgumentException("Can't read " + fromImage + ": " + e.Message);
                    }
                    // Checked after each image, so a mixed call fails as soon as the second
                    // orientation class appears.
                    if ((formats[0] && formats[1]) || (formats[0] && formats[2]) || (formats[1] && formats[2]))
                        throw new ArgumentException("Can't have pictures in mixed portrait/landscape/square format in one merge call!");
                }
                // determine base measure
                Rect measure = new Rect(0, 0, 0, 0);
                // Takes the first orientation class present. For landscape images 4000x3000 and
                // 2000x1500, slot 0 holds the 2000x1500 image, so the canvas is 2000x1500 and the
                // larger image is scaled down into it.
                for (int i=0; i<3; i++)
                {
                    if (formats[i] && baseMeasures[i] != null)
                    {
                        measure = new Rect(0, 0, baseMeasures[i].Width, baseMeasures[i].Height);
                        break;
                    }
                }
                if (measure.Right == 0 || measure.Bottom == 0)
                    throw new ArgumentException("Couldn't determine a base size from the supplied images.");
                

                using (var result = Bitmap.CreateBitmap(measure.Right, measure.Bottom, Bitmap.Config.Argb8888))
                {
                    using (var canvas = new Canvas(result))
                    {
                        foreach (var bitmap in bitmaps)
                        {
                            // merging picture to the result bitmap
                            canvas.DrawBitmap(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height), measure, null);
                        }
                        canvas.Save();

                        // save image to external storage
                        try
                        {
                            Bitmap.CompressFormat compressFormat;

                            // Only ".jpg" and ".jpeg", in any letter case, give JPEG; every other
                            // extension, or none, gives PNG.
                            switch (Path.GetExtension(args.Target).ToLower(CultureInfo.InvariantCulture))
                            {
                                case ".jpg":
                                case ".jpeg":
                                    compressFormat = Bitmap.CompressFormat.Jpeg;
                                    break;
                                default:
                                    compressFormat = Bitmap.CompressFormat.Png;
                                    break;
                            }

                            using (var outputStream = File.Create(
                                PathInFolder(WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder()
                                    , args.Target.Substring(1))))
                            {
                                // A quality of zero or less becomes 100; for PNG, Android ignores
                                // the quality value.
                                result.Compress(compressFormat,
                                                args.Quality > 0 ? args.Quality : 100, outputStream);
                            }
                        }
                        catch (IOException e)
                        {
                            ConsoleMessagesHelper.PrintMessage("Exception [MergeImages]: while saving: " + e.Message);
                            throw;
                        }
                    }
                }
                // The reply carries no data, since the merged size is the base measure chosen
                // above.
                if (replyId != -1)
                {
                    WebApp.SendToJS(new JSResponse()
                    {
                        TransactionId = replyId,
                        Type = "reply",
                        Error = false,
                        Data = string.Empty
                    });
                }
            }
        }

        /// <summary>
        /// Cuts margins off the source image and writes the rest to the target, replying with the
        /// resulting size. Margins are in source pixels, or, when Reference is given, in the
        /// coordinates of a reference size and scaled to the bitmap. Any failure is logged and
        /// rethrown.
        /// </summary>
        public void CropImage(CropImageArguments args, int replyId = -1)
        {
            // cropping based on examples: https://developer.android.com/common/media#add_to_scanner
            try
            {
                var sharedPath = WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder();
                var sourcePath = PathInFolder(sharedPath, args.Source.Substring(1));
                var targetPath = PathInFolder(sharedPath, args.Target.Substring(1));

                Bitmap b = BitmapFactory.DecodeFile(sourcePath);

                int l, r, t, d; // calculate margins in pixels
                if (args.Reference != null)
                {
                    // Integer math truncates: with a 2000 px wide bitmap, a reference width of
                    // 1000 and a left margin of 50, l = 2000*50/1000 = 100.
                    l = b.Width * args.Margins.Left / args.Reference.Width;
                    r = b.Width * args.Margins.Right / args.Reference.Width;
                    t = b.Height * args.Margins.Top / args.Reference.Height;
                    d = b.Height * args.Margins.Bottom / args.Reference.Height;
                }
                else
                {
                    l = args.Margins.Left;
                    r = args.Margins.Right;
                    t = args.Margins.Top;
                    d = args.Margins.Bottom;
                }
                // Margins larger than the image make these sizes zero or negative, and
                // CreateBitmap then throws, which is logged and rethrown.
                int sizeX = b.Width - (l + r);
                int sizeY = b.Height - (t + d);

                try
                {
                    Bitmap.CompressFormat compressFormat;

                    switch (Path.GetExtension(targetPath).ToLower(CultureInfo.InvariantCulture))
                    {
                        case ".jpg":
                        case ".jpeg":
                            compressFormat = Bitmap.CompressFormat.Jpeg;
                            break;
                        default:
                            compressFormat = Bitmap.CompressFormat.Png;
                            break;
                    }

                    using (Bitmap cb = Bitmap.CreateBitmap(b, l, t, sizeX, sizeY))
                    {
                        // Zero means default quality 100; note that MergeImages instead replaces
                        // any value that is not positive.
                        int quality = args.Quality != 0 ? args.Quality : 100;
                        using (var outputStream = File.Create(targetPath))
                        {
                            cb.Compress(compressFormat, quality, outputStream);
                        }
                    }
                }
                catch (IOException e)
                {
                    ConsoleMessagesHelper.PrintMessage("Exception [CropImage]: while saving: " + e.Message);
                    throw;
                }
                finally
                {
                    // Disposed in finally so the full-size source bitmap is released even when
                    // cropping or saving throws.
                    b.Dispose();
                }
                if (replyId != -1)
                {
                    WebApp.SendToJS(new JSResponse()
                    {
                        TransactionId = replyId,
                        Type = "reply",
                        Error = false,
                        Data = new ImageOpSizeResult()
                        {
                            ResultSize = new ImageOpSize() { Width = sizeX, Height = sizeY }
                        }
                    });
                }
            }
            catch (Exception e)
            {
                ConsoleMessagesHelper.PrintMessage("[CropImage] failed with exception: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Resizes the source to exactly the requested width and height (aspectScale is false) and
        /// writes the bytes to the target. If the image already fits and upscaling is not allowed,
        /// the source bytes are written unchanged. The reply decodes the written bytes, so it
        /// reports the size actually produced.
        /// </summary>
        public void ScaleImage(ScaleImageArguments args, int replyId = -1)
        {
            var fileService = WebApp.Container.Resolve<IFileService>();
            // scaling based on examples: https://stackoverflow.com/questions/4837715/how-to-resize-a-bitmap-in-android
            try
            {
                var sharedPath = fileService.GetFilesExternalStorageFolder();
                var sourcePath = PathInFolder(sharedPath, args.Source.Substring(1));
                var targetPath = PathInFolder(sharedPath, args.Target.Substring(1));

                // Only a ".png" target is encoded as PNG; every other extension produces JPEG
                // data.
                bool asPNG = Path.GetExtension(args.Target.ToLower(CultureInfo.InvariantCulture)) == ".png";

                byte[] scaledData = ScaledImageData(File.ReadAllBytes(sourcePath), args.Dimensions.Width, args.Dimensions.Height, args.AllowUpscale,
                                                    false, asPNG, args.Quality);

                File.WriteAllBytes(targetPath, scaledData);

                if (replyId != -1)
                {
                    using (var bitmap = BitmapFactory.DecodeByteArray(scaledData, 0, scaledData.Length))
                    {
                        WebApp.SendToJS(new JSResponse()
                        {
                            TransactionId = replyId,
                            Type = "reply",
                            Error = false,
                            Data = new ImageOpSizeResult()
                            {
                                ResultSize = new ImageOpSize() { Width = bitmap.Width, Height = bitmap.Height }
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleMessagesHelper.PrintMessage("[ScaleImage] failed with exception: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Caches a resized copy under a name built from the SHA-256 hash of the input, the size
        /// limit and the format, for example "&lt;hash&gt;_1024.png", and returns only that file
        /// name, relative to cachePath. The same input and settings find the existing file and skip
        /// the resize. Returns null on an I/O error.
        /// </summary>
        public string ScaledImageForEmbedding(byte[] data, string cachePath, int maxSideLength = 1024, bool asPNG = true)
        {
            try
            {
                // build new unique filename
                var sha256 = new SHA256CryptoServiceProvider();
                string filename = sha256.ComputeHashString(data) + $"_{maxSideLength}." + (asPNG ? "png" : "jpg");

                string path = Path.Join(cachePath, filename);

                // check if such a file exists
                if (File.Exists(path))
                {
                    // file already exists in cache, no need to repeat resize
                    return filename;
                }

                // Aspect scaling keeps the longer side at maxSideLength; images already within the
                // limit are stored as their original bytes.
                File.WriteAllBytes(path, ScaledImageData(data, maxSideLength, maxSideLength, false, true, asPNG, 100));

                return filename;
            }
            catch (IOException e)
            {
                ConsoleMessagesHelper.PrintMessage("[ScaledImageForEmbedding] Exception: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Only runs on Android 8.0 and later, where VibrationEffect exists; older devices and
        /// devices without a vibrator do nothing. The default is a 500 ms one-shot at default
        /// strength. On Android 10 and later, the four known feedback types switch to predefined
        /// effects, and any other type keeps the one-shot.
        /// </summary>
        public void HapticFeedback(HapticFeedbackArguments args)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Vibrator v = (Vibrator)MainActivity.Instance?.GetSystemService(Context.VibratorService);
                if (!(v?.HasVibrator ?? false))
                {
                    // device doesn't support vibration
                    return;
                }
                VibrationEffect effect = VibrationEffect.CreateOneShot(500, VibrationEffect.DefaultAmplitude);
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    switch (args.Type)
                    {
                        case HapticFeedbackArguments.FeedbackType.Success:
                            effect = VibrationEffect.CreatePredefined(VibrationEffect.EffectClick);
                            break;
                        case HapticFeedbackArguments.FeedbackType.Error:
                            effect = VibrationEffect.CreatePredefined(VibrationEffect.EffectHeavyClick);
                            break;
                        case HapticFeedbackArguments.FeedbackType.SelectionChanged:
                            effect = VibrationEffect.CreatePredefined(VibrationEffect.EffectTick);
                            break;
                        case HapticFeedbackArguments.FeedbackType.Warning:
                            effect = VibrationEffect.CreatePredefined(VibrationEffect.EffectDoubleClick);
                            break;
                    }
                }
                // Cancelling first stops a vibration that is still running, so rapid calls do not
                // overlap.
                v?.Cancel();
                v?.Vibrate(effect);
            }
        }

        /// <summary>
        /// All three values come from the default JVM locale; if any lookup throws, such as the
        /// currency lookup for a locale it cannot map, the whole result is null.
        /// </summary>
        public LocalizationSettingsArguments GetLocalizationSettings()
        {
            try
            {
                return new LocalizationSettingsArguments
                {
                    CountryCode = Java.Util.Locale.Default.Country,
                    CurrencyCode = Java.Util.Currency.GetInstance(Java.Util.Locale.Default).CurrencyCode,
                    LanguageCode = Java.Util.Locale.Default.Language,
                };
            }
            catch (Exception)
            { }
            return null;
        }

        public string GetInitializationArguments()
        {
            string args = null;
            try
            {
                // Reads the activity-private preferences of MainActivity, so the value is only
                // found if it was stored through those same preferences. A missing key or any
                // failure gives an empty string.
                var prefs = MainActivity.Instance.GetPreferences(FileCreationMode.Private);
                args = prefs.GetString("ZALLELIX.appInfo.initParams", "");
            }
            catch (Exception)
            {
            }
            return args ?? "";
        }

        public string GetAppPlatform()
        {
            return "android";
        }

        public void ShowNativeDebug()
        {
            // Turning debug tools on globally also enables the DebugTools.Flags checks used by
            // IsDeviceARSupport, RunShutterFlash and MergeImages.
            DebugTools.Active = true;
            DebugTools.ShowDebugMenuController(false);
        }

        public bool SupportsThemes() => true;

        public void SetApplicationTheme(AppThemeArguments.AppTheme theme)
        {
            // Starting from the current mode means an unlisted theme value leaves the mode
            // unchanged and the method does nothing.
            int themeMode = AppCompatDelegate.DefaultNightMode;
            int currentMode = AppCompatDelegate.DefaultNightMode;
            switch (theme)
            {
                case AppThemeArguments.AppTheme.Auto:
                    ConsoleMessagesHelper.PrintMessage("Setting application theme to auto");
                    themeMode = AppCompatDelegate.ModeNightFollowSystem;
                    break;
                case AppThemeArguments.AppTheme.Light:
                    ConsoleMessagesHelper.PrintMessage("Setting application theme to light");
                    themeMode = AppCompatDelegate.ModeNightNo;
                    break;
                case AppThemeArguments.AppTheme.Dark:
                    ConsoleMessagesHelper.PrintMessage("Setting application theme to dark");
                    themeMode = AppCompatDelegate.ModeNightYes;
                    break;
            }

            // Only an actual change is stored, under "Theme" in the "ZALLELIX" shared preferences,
            // so it can be read again at the next start. It is then applied as the process-wide
            // default and marks the web view for recycling. The local night mode is set on the UI
            // thread so the running activity picks up the change.
            if (themeMode != currentMode)
            {
                var prefs = Application.Context.GetSharedPreferences("ZALLELIX", FileCreationMode.Private);
                prefs.Edit().PutInt("Theme", themeMode).Apply();

                AppCompatDelegate.DefaultNightMode = themeMode;
                MainActivity.ShouldRecycleWebView = true;

                var activity = MainActivity.Instance;
                activity?.EnsureInvokeOnUiThread(() =>
                {
                    MainActivity.Instance?.Delegate?.SetLocalNightMode(themeMode);
                });
            }
        }

        /// <summary>
        /// Joins the folder and the relative path and rejects any result that, once normalised,
        /// lies outside the folder. For example, folder "/data/f" with "../x" normalises to
        /// "/data/x" and throws. Comparing against the root plus a separator stops a sibling such
        /// as "/data/f2" from passing as inside "/data/f". A rooted relativePath replaces the
        /// folder in Path.Combine and is therefore rejected too. The un-normalised combined path is
        /// what gets returned.
        /// </summary>
        private static string PathInFolder(string folder, string relativePath)
        {
            string combined = Path.Combine(folder ?? string.Empty, relativePath);
            // An empty or null folder is treated as the current directory, so normalisation still
            // has a root to compare with.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string full = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined);
            string prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                ? root : root + Path.DirectorySeparatorChar;
            if (full != root && !full.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("Path outside of storage folder: " + relativePath);
            }
            return combined;
        }

        /// <summary>
        /// Decodes the bytes, scales with filtering off and re-encodes as PNG or JPEG, with a
        /// quality of 0 meaning 100. Returns the input unchanged when it already fits and upscaling
        /// is off, and null on an I/O error.
        /// </summary>
        private byte[] ScaledImageData(byte[] data, int width, int height, bool allowUpscale=false, bool aspectScale=true, bool asPNG=true, int jpegQuality=100)
        {
            try
            {
                using (Bitmap b = BitmapFactory.DecodeByteArray(data, 0, data.Length))
                {
                    if (b.Width <= width && b.Height <= height && !allowUpscale)
                    {
                        // already fitting in the image no upscaling requested, return existing data..
                        return data;
                    }
                    // Only one side stays fixed. For wider-than-tall images the width is kept; for
                    // others, squares included, the height is kept. Example: 4000x3000 into
                    // 1024x1024 gives height 3000*1024/4000 = 768, so the result is 1024x768; a
                    // 3000x4000 image gives 768x1024.
                    if (aspectScale)
                    {
                        // calculate proper size for aspect ratio
                        if (b.Width > b.Height)
                        {
                            height = b.Height * width / b.Width;
                        }
                        else
                        {
                            width = b.Width * height / b.Height;
                        }
                    }

                    // scale and return resulting bitmap
                    using (Bitmap sb = Bitmap.CreateScaledBitmap(b, width, height, false))
                    {
                        using (var outputStream = new MemoryStream())
                        {
                            sb.Compress(asPNG ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, jpegQuality == 0 ? 100 : jpegQuality, outputStream);
                            return outputStream.ToArray();
                        }
                    }
                }
            }
            catch (IOException e)
            {
                ConsoleMessagesHelper.PrintMessage("[ScaledImageData] Exception: " + e.Message);
                return null;
            }
        }
    }
}
