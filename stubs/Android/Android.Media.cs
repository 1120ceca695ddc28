// Stand-in for Android's android.media (MediaPlayer, AudioAttributes, MediaScannerConnection) and android.opengl
// (GLSurfaceView, GLES20) of Mono.Android. No Android here: sounds are reported to the host ("sound"); there is no GL,
// so a GLSurfaceView keeps its renderer and never draws.
using System;
using System.IO;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Media
{
    public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Movie = 3, Sonification = 4 }

    public enum AudioUsageKind { Unknown = 0, Media = 1, Alarm = 4, Notification = 5 }

    public class AudioAttributes : Java.Lang.Object
    {
        private AudioAttributes() { }
        public AudioContentType ContentType { get; private set; }
        public AudioUsageKind Usage { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly AudioAttributes attributes = new AudioAttributes();
            public Builder SetContentType(AudioContentType type) { attributes.ContentType = type; return this; }
            public Builder SetUsage(AudioUsageKind usage) { attributes.Usage = usage; return this; }
            public AudioAttributes Build() => attributes;
        }
    }

    /// <summary>Plays a sound file: missing files fail as on Android (IOException); playing is reported ("sound").</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        private string source;
        private bool prepared;

        public AudioAttributes AudioAttributes { get; private set; }

        public void SetAudioAttributes(AudioAttributes attributes) => AudioAttributes = attributes;

        public void SetDataSource(string path)
        {
            if (!path.Contains("://") && !File.Exists(path)) throw new Java.IO.IOException("setDataSource failed: " + path);
            source = path;
        }

        public void Prepare()
        {
            // Preparing with no data source throws a plain Throwable here, where Android's
            // MediaPlayer throws IllegalStateException.
            if (source == null) throw new Java.Lang.Throwable("prepare called in state 1");
            prepared = true;
        }

        public void Start()
        {
            if (!prepared) throw new Java.Lang.Throwable("start called in state 1");
            // Nothing is played: the source path is only reported to the host. Android would start
            // audio output.
            AndroidHost.Report("sound", source);
        }

        public void Stop() => prepared = false;
        public void Release() => prepared = false;
    }

    public class MediaScannerConnection : Java.Lang.Object
    {
        public interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }

        /// <summary>Adds the files to the media library (reported as "media-scan").</summary>
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            foreach (var path in paths)
            {
                AndroidHost.Report("media-scan", path);
                if (callback != null)
                {
                    var p = path;
                    AndroidHost.Post(() => callback.OnScanCompleted(p, Android.Net.Uri.FromFile(new Java.IO.File(p))));
                }
            }
        }
    }
}

namespace Android.Opengl
{
    public enum Rendermode { WhenDirty = 0, Continuously = 1 }

    public static class GLES20
    {
        public const int GlColorBufferBit = 16384;
        public const int GlDepthBufferBit = 256;
        /// <summary>
        /// Both GL calls have empty bodies, so nothing is cleared or resized, unlike GLES20.
        /// </summary>
        public static void GlClear(int mask) { }
        public static void GlViewport(int x, int y, int width, int height) { }
    }

    /// <summary>A GL surface. This device has no GL, so the renderer is kept but never called.</summary>
    public class GLSurfaceView : Android.Views.View
    {
        public GLSurfaceView(Context context) : base(context) { }
        public GLSurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool PreserveEGLContextOnPause { get; set; }
        public Rendermode RenderMode { get; set; } = Rendermode.Continuously;
        public IRenderer Renderer { get; private set; }
        public int EGLContextClientVersion { get; private set; }
        public bool Paused { get; private set; }

        public void SetEGLContextClientVersion(int version) => EGLContextClientVersion = version;
        /// <summary>
        /// Every size argument is ignored and no config is chosen.
        /// </summary>
        public void SetEGLConfigChooser(int redSize, int greenSize, int blueSize, int alphaSize, int depthSize, int stencilSize) { }
        public void SetRenderer(IRenderer renderer) => Renderer = renderer;
        public void RequestRender() { }
        public void OnPause() => Paused = true;
        public void OnResume() => Paused = false;

        public interface IRenderer
        {
            void OnDrawFrame(Javax.Microedition.Khronos.Opengles.IGL10 gl);
            void OnSurfaceChanged(Javax.Microedition.Khronos.Opengles.IGL10 gl, int width, int height);
            void OnSurfaceCreated(Javax.Microedition.Khronos.Opengles.IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config);
        }
    }
}
