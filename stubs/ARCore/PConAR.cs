// Stand-in for CMCKiesel.PConAR (.Droid, .Model): the AR base activity, AR controller, ARCore renderers and WebAR bridge
// the app builds on. Written from the app's calls only. No camera or AR device here: with no session nothing is
// tracked, the renderers have no GL to draw on, and the controller keeps what it is told.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Opengl;
using Android.Webkit;
using Google.AR.Core;
using Javax.Microedition.Khronos.Opengles;

namespace CMCKiesel.PConAR
{
    public enum JSAnchorEvent { NoChanges, AnchorAdded, AnchorRemoved, AnchorUpdated }
}

namespace CMCKiesel.PConAR.Model
{
    /// <summary>One plane as sent to the page.</summary>
    public class ARPlane
    {
        public string id { get; set; }
        public float[] center { get; set; }
        public float[] extent { get; set; }
    }
}

namespace CMCKiesel.PConAR.Droid
{
    /// <summary>Base of the app's main activity: an AppCompat activity that holds the AR controller and renderers.</summary>
    public class ARActivity : Android.Support.V7.App.AppCompatActivity
    {
        public ARController ArController { get; set; }
        public BackgroundRenderer BackgroundRenderer { get; } = new BackgroundRenderer();
        public PlaneRenderer PlaneRenderer { get; } = new PlaneRenderer();
        public PointCloudRenderer CloudRenderer { get; } = new PointCloudRenderer();
    }

    /// <summary>Runs an AR session for a WebView page: the session state, the request flags and what was found in frames.</summary>
    public class ARController : Java.Lang.Object
    {
        private readonly WebView webView;
        private readonly Activity activity;
        private readonly Dictionary<Plane, int> knownPlanes = new Dictionary<Plane, int>();

        public ARController(WebView webView, GLSurfaceView surfaceView, Activity activity)
        {
            this.webView = webView;
            SurfaceView = surfaceView;
            this.activity = activity;
        }

        public Session ArSession { get; set; }
        public GLSurfaceView SurfaceView { get; }
        public bool IsSessionRunning { get; private set; }
        public bool ScreenshotRequested { get; set; }
        public string DumpFramePath { get; set; }
        public string DumpFramePathPrefix { get; set; }
        public bool ShowPointCloud { get; set; }
        public bool ShowPlanes { get; set; }
        public ICollection<Plane> Planes { get; } = new List<Plane>();
        public IList<object> Anchors { get; } = new List<object>();
        public ARDataARCore LastData { get; private set; }

        public void SetupARSession()
        {
            if (ArSession == null) return;
            Planes.Clear();
            knownPlanes.Clear();
            Anchors.Clear();
        }

        public void StartARSession()
        {
            if (ArSession == null) return;
            ArSession.Resume();
            IsSessionRunning = true;
        }

        public void StopARSession()
        {
            if (ArSession != null) ArSession.Pause();
            IsSessionRunning = false;
        }

        public void PauseARSession()
        {
            ArSession?.Pause();
            IsSessionRunning = false;
        }

        public void ResumeARSession()
        {
            if (ArSession == null) return;
            ArSession.Resume();
            IsSessionRunning = true;
        }

        /// <summary>The aperture of the back camera: 0, the stand-in device has no camera.</summary>
        public float GetCameraAperture(Android.Hardware.Camera2.CameraManager cameraManager) => 0f;

        public void SendARData(ARDataARCore data) => LastData = data;

        /// <summary>No trackables without a session: no changes.</summary>
        public Tuple<JSAnchorEvent, IEnumerable<Plane>> CollectPlanesInFrame(Frame frame)
            => Tuple.Create(JSAnchorEvent.NoChanges, (IEnumerable<Plane>)Planes.ToList());

        public JSAnchorEvent CollectAnchorsInFrame() => JSAnchorEvent.NoChanges;

        public void SendJSEvent(JSAnchorEvent anchorEvent, object data)
            => AndroidHostReport("ar", anchorEvent + " " + System.Text.Json.JsonSerializer.Serialize(data));

        private static void AndroidHostReport(string kind, string text) => Android.Runtime.AndroidHost.Report(kind, text);
    }

    /// <summary>One frame's data for the page: matrices, the optional camera image and frame dump path.</summary>
    public class ARDataARCore
    {
        public double[] ViewMatrix { get; set; } = Identity();
        public double[] ProjectionMatrix { get; set; } = Identity();
        public float Aperture { get; set; }
        public string FrameDump { get; set; }

        private static double[] Identity() => new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public static ARDataARCore FromARFrame(Frame frame, float aperture) => new ARDataARCore { Aperture = aperture };

        public static string Serialize(ARDataARCore data) => System.Text.Json.JsonSerializer.Serialize(data);

        /// <summary>Reading the screen needs a GL context; without one nothing is written.</summary>
        public bool DumpContextToDisk(string path, IGL10 gl, int width, int height, int quality) => false;

        /// <summary>No camera: there is no image to include.</summary>
        public void IncludeCameraFrame(Frame frame, int quality) { }
    }

    public static class ARSerializer
    {
        public static List<Model.ARPlane> SerializeARCorePlanes(Plane[] planes)
            => planes.Select((p, i) => new Model.ARPlane
            {
                id = i.ToString(),
                center = new[] { p.CenterPose.Tx(), p.CenterPose.Ty(), p.CenterPose.Tz() },
                extent = new[] { p.ExtentX, p.ExtentZ },
            }).ToList();
    }

    public class BackgroundRenderer : Java.Lang.Object
    {
        public int TextureId { get; private set; } = -1;
        public void CreateOnGlThread(Context context) => TextureId = 0;
        public void Draw(Frame frame) { }
    }

    public class PlaneRenderer : Java.Lang.Object
    {
        public string TextureAsset { get; private set; }
        public void CreateOnGlThread(Context context, string gridDistanceTextureName) => TextureAsset = gridDistanceTextureName;
        public void DrawPlanes(Plane[] allPlanes, Pose cameraPose, float[] cameraPerspective) { }
    }

    public class PointCloudRenderer : Java.Lang.Object
    {
        public void CreateOnGlThread(Context context) { }
        public void Update(PointCloud cloud) { }
        public void Draw(Pose pose, float[] cameraView, float[] cameraPerspective) { }
    }

    /// <summary>Keeps the display rotation and size for the session.</summary>
    public class DisplayRotationHelper : Java.Lang.Object
    {
        private bool viewportChanged;
        private int width, height;

        public DisplayRotationHelper(Context context) { }

        public void OnResume() { }
        public void OnPause() { }

        public void OnSurfaceChanged(int width, int height)
        {
            this.width = width;
            this.height = height;
            viewportChanged = true;
        }

        public void UpdateSessionIfNeeded(Session session)
        {
            if (!viewportChanged) return;
            session.SetDisplayGeometry(0, width, height);
            viewportChanged = false;
        }
    }

    public static class CameraPermissionHelper
    {
        private const int CameraPermissionCode = 0;

        public static bool HasCameraPermission(Activity activity)
            => Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;

        public static void RequestCameraPermission(Activity activity)
            => Android.Support.V4.App.ActivityCompat.RequestPermissions(activity, new[] { Android.Manifest.Permission.Camera }, CameraPermissionCode);
    }

    /// <summary>The WebAR JavaScript bridge object ("WebAR"); the app calls none of its page methods itself.</summary>
    public class JSAndroidInterface : Java.Lang.Object
    {
        public JSAndroidInterface(Activity activity) { Activity = activity; }
        public Activity Activity { get; }
    }
}
