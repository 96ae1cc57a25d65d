using System;
using System.IO;
using System.Reflection;

namespace FTM.Shared.Controls.ImageProcessing
{
    /// <summary>
    /// Support for the image codecs that the decoders use.
    /// </summary>
    public static class BitmapCodecsLite
    {
        /// <summary>
        /// Loads the jp2lib JPEG 2000 library from the application's folder when the runtime does not
        /// find it by itself.
        /// </summary>
        public static class Jp2LibraryAssemblyResolver
        {
            private const string Jp2LibraryName = "jp2lib";
            private static bool _started;

            public static void Start()
            {
                if (_started)
                {
                    return;
                }
                _started = true;
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            }

            private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
            {
                if (new AssemblyName(args.Name).Name != Jp2LibraryName)
                {
                    return null;
                }
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Jp2LibraryName + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            }
        }
    }
}
