// Stand-in for Mono.Android's Android.Runtime bits and the platform's android.R / android.Manifest constants.
// No Android here: only what the app and its generated Resource class name.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    /// <summary>Marks an enum parameter bound from a Java int (no effect here).</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>Names the generated Resource class of an assembly (the form Xamarin's Resource.designer.cs uses).</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    /// <summary>Called from the generated Resource class; the ids here are the constants as generated.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android
{
    /// <summary>android.R: the platform's own resource ids the app names.</summary>
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateChecked = 16842912;
            public const int StateEnabled = 16842910;
        }

        public sealed class Color
        {
            public const int Transparent = 17170445;
        }
    }

    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string Internet = "android.permission.INTERNET";
            public const string Vibrate = "android.permission.VIBRATE";
        }
    }
}
