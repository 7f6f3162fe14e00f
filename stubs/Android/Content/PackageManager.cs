// Stand-in for Mono.Android's Android.Content.PM: package info from the host, permissions granted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        FontScale = 1073741824,
    }
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536,
    }
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }
    public class PackageManager : Java.Lang.Object
    {
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the host's own package is known here, and the flags are ignored. Android looks
            // up any installed package.
            if (packageName != AndroidHost.PackageName) { throw new NameNotFoundException(packageName); }
            return new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName, VersionCode = AndroidHost.VersionCode };
        }
        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
