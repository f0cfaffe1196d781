// Stand-in for Mono.Android's Java.IO (not served by NuGet here): files and streams on the device's real file system
// (the app's data folder, see Android.Runtime.DeviceHost).
using System;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public File(string path)
        {
            Path = path;
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child))
        {
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;

        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(Path))
                return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            if (System.IO.Directory.Exists(Path))
            {
                System.IO.Directory.Delete(Path);
                return true;
            }
            return false;
        }

        static readonly System.Collections.Generic.List<string> deleteOnExit = new System.Collections.Generic.List<string>();

        // Deleted when the process ends, as Java's VM does.
        public void DeleteOnExit()
        {
            lock (deleteOnExit)
            {
                if (deleteOnExit.Count == 0)
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => deleteOnExit.ForEach(p => new File(p).Delete());
                deleteOnExit.Add(Path);
            }
        }

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            System.IO.Directory.CreateDirectory(directory.Path);
            var path = System.IO.Path.Combine(directory.Path, prefix + Guid.NewGuid().ToString("N") + (suffix ?? ".tmp"));
            System.IO.File.WriteAllBytes(path, new byte[0]);
            return new File(path);
        }

        public override string ToString() => Path;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class InputStream : Java.Lang.Object
    {
    }

    public class FileInputStream : InputStream
    {
    }

    // Java's output stream; here a .NET file stream, so that Write/WriteAsync/Close work as the code uses them.
    public class OutputStream : System.IO.FileStream
    {
        protected OutputStream(string path) : base(path, System.IO.FileMode.Create)
        {
        }
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(File file) : base(file.Path)
        {
        }

        public FileOutputStream(string path) : base(path)
        {
        }
    }
}
