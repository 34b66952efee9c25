// Stand-in for Mono.Android's Java.IO: files and streams on the real file system.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public File(string path) { Path = path.Length > 1 ? path.TrimEnd('/') : path; }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string CanonicalPath
        {
            get
            {
                var full = AbsolutePath;
                FileSystemInfo info = Directory.Exists(full) ? new DirectoryInfo(full) : new FileInfo(full);
                return info.Exists ? info.ResolveLinkTarget(true)?.FullName ?? full : full;
            }
        }
        public string Name => System.IO.Path.GetFileName(Path);
        public bool IsDirectory => Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);
        public bool IsHidden => Name.StartsWith(".");

        public bool Exists() => IsDirectory || IsFile;

        public bool Mkdirs()
        {
            if (Exists()) return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            if (IsFile) { System.IO.File.Delete(Path); return true; }
            if (IsDirectory && !Directory.EnumerateFileSystemEntries(Path).Any()) { Directory.Delete(Path); return true; }
            return false;
        }

        /// <summary>The phone's process does not end while the app is looked at; nothing is removed.</summary>
        public void DeleteOnExit() { }

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            using (System.IO.File.Create(Path)) { }
            return true;
        }

        public long Length() => IsFile ? new FileInfo(Path).Length : 0;

        public long LastModified() => Exists()
            ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds() : 0;

        public File[] ListFiles()
        {
            // Entries are sorted by ordinal name here, whereas Java's listFiles gives no order.
            if (!IsDirectory) return null;
            return Directory.EnumerateFileSystemEntries(Path).OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => new File(p)).ToArray();
        }

        public Task<File[]> ListFilesAsync() => Task.Run(ListFiles);

        public override string ToString() => Path;
    }

    public class FileInputStream : Java.Lang.Object
    {
        readonly FileStream stream;
        public FileInputStream(File file)
        {
            if (!file.IsFile) throw new FileNotFoundException(file.Path + ": open failed: ENOENT (No such file or directory)");
            stream = new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>Java's contract: -1 at the end of the stream.</summary>
        public int Read(byte[] buffer)
        {
            int n = stream.Read(buffer, 0, buffer.Length);
            // An empty buffer also gives -1 here, where Java returns 0 for it.
            return n == 0 ? -1 : n;
        }

        public override void Dispose() => stream.Dispose();
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly FileStream stream;
        /// <summary>Java's contract: an existing file is emptied first, even one being read.</summary>
        public FileOutputStream(File file) { stream = new FileStream(file.Path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite); }
        public void Write(byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);
        public override void Dispose() => stream.Dispose();
    }

    public class RandomAccessFile : Java.Lang.Object
    {
        readonly FileStream stream;
        public RandomAccessFile(File file, string mode)
        {
            if (!file.IsFile) throw new FileNotFoundException(file.Path + ": open failed: ENOENT (No such file or directory)");
            // A missing file throws even in "rw" mode, unlike Java, which creates the file for any
            // mode containing w.
            stream = new FileStream(file.Path, FileMode.Open, mode.Contains('w') ? FileAccess.ReadWrite : FileAccess.Read);
        }
        public long Length() => stream.Length;
        public void ReadFully(byte[] data) => stream.ReadExactly(data, 0, data.Length);
        public void Close() => stream.Dispose();
    }
}
