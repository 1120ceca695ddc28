// Stand-in for the Java side of Mono.Android (java.lang, java.io, java.net, java.nio, java.util, java.util.zip,
// Java.Interop, javax.microedition.khronos): only the members the app calls, on .NET types. No Java VM here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Java.Lang
{
    /// <summary>Base of every Java-side object. Disposable like the binding's peer objects.</summary>
    public class Object : IDisposable
    {
        public Object() { }
        /// <summary>
        /// The handle and ownership arguments are ignored, so no Java object is wrapped; in
        /// Mono.Android this constructor binds the instance to that existing Java object.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This only sets the flag, where the binding's Dispose also releases its reference to the
        /// Java peer.
        /// </summary>
        protected virtual void Dispose(bool disposing) { IsDisposed = true; }

        /// <summary>An array of Java objects passes as one Java object (a Java array).</summary>
        public static implicit operator Object(Object[] value) => value == null ? null : new JavaArray(value);
    }

    /// <summary>A Java array wrapped as an object (what the implicit array conversion makes).</summary>
    public sealed class JavaArray : Object
    {
        public JavaArray(Object[] items) { Items = items; }
        public Object[] Items { get; }
        public override string ToString() => "[" + string.Join(", ", Items.Select(i => i?.ToString() ?? "null")) + "]";
    }

    /// <summary>A java.lang.String as handed to value callbacks.</summary>
    internal sealed class JavaString : Object
    {
        private readonly string value;
        public JavaString(string value) { this.value = value; }
        public override string ToString() => value;
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method the JavaScript bridge may call, under the given name or its own.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Throwable
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    /// <summary>java.io.File over System.IO paths.</summary>
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public File(string path) { Path = path ?? throw new ArgumentNullException(nameof(path)); }
        public File(File parent, string child) : this(parent == null ? child : System.IO.Path.Combine(parent.Path, child)) { }
        /// <summary>
        /// Path.Combine drops the parent when the child is rooted, so ("/a", "/b") gives "/b",
        /// where java.io.File gives "/a/b".
        /// </summary>
        public File(string parent, string child) : this(parent == null ? child : System.IO.Path.Combine(parent, child)) { }

        public string Path { get; }
        /// <summary>
        /// GetFullPath also folds "." and ".." segments, which Java's getAbsolutePath keeps.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string CanonicalPath
        {
            get
            {
                var full = System.IO.Path.GetFullPath(Path);
                try
                {
                    FileSystemInfo info = Directory.Exists(full) ? new DirectoryInfo(full) : new FileInfo(full);
                    var target = info.ResolveLinkTarget(true);
                    if (target != null) return target.FullName;
                }
                catch (System.Exception) { }
                return full;
            }
        }
        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));
        /// <summary>
        /// This is taken from the absolute path, so a bare name such as "x" still has a parent,
        /// where Java's getParent returns null.
        /// </summary>
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public bool IsDirectory => Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);

        public bool Exists() => IsFile || IsDirectory;
        public long Length() => IsFile ? new FileInfo(Path).Length : 0;

        public bool Delete()
        {
            try
            {
                if (IsFile) System.IO.File.Delete(Path);
                else if (IsDirectory) Directory.Delete(Path);
                else return false;
                return true;
            }
            catch (System.Exception) { return false; }
        }

        public bool Mkdirs()
        {
            if (IsDirectory) return false;
            try { Directory.CreateDirectory(Path); return true; } catch (System.Exception) { return false; }
        }

        public string[] List() => IsDirectory ? Directory.EnumerateFileSystemEntries(Path).Select(System.IO.Path.GetFileName).ToArray() : null;

        public File[] ListFiles() => IsDirectory ? Directory.EnumerateFileSystemEntries(Path).Select(p => new File(p)).ToArray() : null;

        public bool SetReadable(bool readable, bool ownerOnly)
        {
            if (!Exists()) return false;
            if (OperatingSystem.IsWindows()) return true;
            var mode = System.IO.File.GetUnixFileMode(Path);
            var bits = ownerOnly ? UnixFileMode.UserRead : UnixFileMode.UserRead | UnixFileMode.GroupRead | UnixFileMode.OtherRead;
            System.IO.File.SetUnixFileMode(Path, readable ? mode | bits : mode & ~bits);
            return true;
        }

        public override string ToString() => Path;
    }

    public sealed class FileDescriptor : Java.Lang.Object { }

    /// <summary>java.io.FileInputStream. Read returns -1 at the end, as Java does.</summary>
    public class FileInputStream : Java.Lang.Object
    {
        private readonly FileStream stream;

        public FileInputStream(string name)
        {
            if (!System.IO.File.Exists(name)) throw new FileNotFoundException(name + " (No such file or directory)");
            stream = new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            FD = new FileDescriptor();
            Channel = new Java.Nio.Channels.FileChannel(stream);
        }

        public FileInputStream(File file) : this(file.Path) { }

        public FileDescriptor FD { get; }
        public Java.Nio.Channels.FileChannel Channel { get; }

        public int Read(byte[] buffer) => Read(buffer, 0, buffer.Length);

        public int Read(byte[] buffer, int offset, int length)
        {
            if (length == 0) return 0;
            int n = stream.Read(buffer, offset, length);
            return n == 0 ? -1 : n;
        }


        public void Close() => stream.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing) stream.Dispose();
            base.Dispose(disposing);
        }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream stream;

        public FileOutputStream(string name) : this(name, false) { }

        public FileOutputStream(string name, bool append)
        {
            try
            {
                stream = new FileStream(name, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            }
            catch (System.Exception e) when (e is DirectoryNotFoundException || e is UnauthorizedAccessException)
            {
                throw new FileNotFoundException(name + " (" + e.Message + ")");
            }
            FD = new FileDescriptor();
        }

        public FileOutputStream(File file) : this(file.Path, false) { }

        public FileDescriptor FD { get; }

        public void Write(byte[] buffer) => stream.Write(buffer, 0, buffer.Length);
        public void Write(byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);
        public void Flush() => stream.Flush();
        public void Close() => stream.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing) stream.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace Java.Nio.Channels
{
    public class FileChannel : Java.Lang.Object
    {
        private readonly FileStream stream;
        internal FileChannel(FileStream stream) { this.stream = stream; }
        public long Size() => stream.Length;
        public long Position() => stream.Position;
    }
}

namespace Java.Net
{
    public class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string host) : base(host) { }
    }
}

namespace Java.Util
{
    /// <summary>java.util.Locale over the current .NET culture.</summary>
    public sealed class Locale : Java.Lang.Object
    {
        private readonly System.Globalization.CultureInfo culture;
        private Locale(System.Globalization.CultureInfo culture) { this.culture = culture; }

        /// <summary>The host's culture; a host without one (invariant) gives en_US, Android's own default.</summary>
        public static Locale Default
        {
            get
            {
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                return new Locale(culture.Name.Contains('-') ? culture : new System.Globalization.CultureInfo("en-US"));
            }
        }

        internal System.Globalization.CultureInfo Culture => culture;

        public string Language => string.IsNullOrEmpty(culture.Name) ? "en" : culture.TwoLetterISOLanguageName;

        public string Country
        {
            get
            {
                var name = culture.Name;
                int dash = name.LastIndexOf('-');
                // Whatever follows the last dash counts as the country, so a culture named
                // "sr-Latn" gives "LATN", where a Java locale for it has an empty country.
                return dash < 0 ? string.Empty : name.Substring(dash + 1).ToUpperInvariant();
            }
        }

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }

    public sealed class Currency : Java.Lang.Object
    {
        private Currency(string code) { CurrencyCode = code; }

        public string CurrencyCode { get; }

        /// <summary>The currency of the locale's country (java throws for a locale without one).</summary>
        public static Currency GetInstance(Locale locale)
        {
            // This throws .NET ArgumentException, where the binding surfaces Java's exception as
            // Java.Lang.IllegalArgumentException.
            if (string.IsNullOrEmpty(locale.Country)) throw new ArgumentException("Unsupported locale: " + locale);
            try
            {
                return new Currency(new System.Globalization.RegionInfo(locale.Country).ISOCurrencySymbol);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException("Unsupported locale: " + locale);
            }
        }
    }
}

namespace Java.Util.Zip
{
    public class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name) { Name = name; Size = -1; }
        public string Name { get; }
        public long Size { get; internal set; }
        public bool IsDirectory => Name.EndsWith("/", StringComparison.Ordinal);
    }

    /// <summary>What java.util.zip's ZipInputStream and ZipOutputStream share here: one archive, one open entry.</summary>
    public abstract class ZipEntryStream : Java.Lang.Object
    {
        protected ZipArchive archive;
        protected Stream current;

        public void CloseEntry()
        {
            current?.Dispose();
            current = null;
        }

        public void Close()
        {
            CloseEntry();
            archive.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    /// <summary>Reads the entries of a zip one after the other (over System.IO.Compression).</summary>
    public class ZipInputStream : ZipEntryStream
    {
        private readonly IEnumerator<ZipArchiveEntry> entries;

        public ZipInputStream(Stream input)
        {
            // ZipArchive reads the central directory up front and lists every entry before the
            // first NextEntry, while Java's ZipInputStream walks local headers one at a time; the
            // sizes set here are therefore always known, where Java's can be -1.
            archive = new ZipArchive(input, ZipArchiveMode.Read, false);
            entries = archive.Entries.ToList().GetEnumerator();
        }

        public ZipEntry NextEntry
        {
            get
            {
                CloseEntry();
                if (!entries.MoveNext()) return null;
                var e = entries.Current;
                current = e.FullName.EndsWith("/", StringComparison.Ordinal) ? Stream.Null : e.Open();
                return new ZipEntry(e.FullName) { Size = e.Length };
            }
        }

        public int Read(byte[] buffer) => Read(buffer, 0, buffer.Length);

        public int Read(byte[] buffer, int offset, int length)
        {
            if (current == null) return -1;
            int n = current.Read(buffer, offset, length);
            return n == 0 ? -1 : n;
        }
    }

    public class ZipOutputStream : ZipEntryStream
    {
        public ZipOutputStream(Stream output) { archive = new ZipArchive(output, ZipArchiveMode.Create, false); }

        public void PutNextEntry(ZipEntry entry)
        {
            CloseEntry();
            // ZipArchive accepts a second entry with the same name, where Java's putNextEntry
            // throws ZipException for a duplicate.
            current = archive.CreateEntry(entry.Name).Open();
        }

        /// <summary>
        /// Before any PutNextEntry, current is null and this throws NullReferenceException, where
        /// Java throws ZipException.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count) => current.Write(buffer, offset, count);
    }
}

namespace Javax.Microedition.Khronos.Opengles
{
    public interface IGL10 { }
}

namespace Javax.Microedition.Khronos.Egl
{
    public class EGLConfig : Java.Lang.Object { }
}
