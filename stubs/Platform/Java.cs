// Stand-in for the Java runtime types that Xamarin.Android binds (Java.Lang, Java.Util, Java.IO, Java.Nio):
// plain .NET classes with only the members the apps call.
namespace Java.Lang
{
    /// <summary>Base of every bound Java object; Dispose releases nothing here.</summary>
    public class Object : System.IDisposable
    {
        public virtual void Dispose() { }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly System.Guid _value;
        UUID(System.Guid value) => _value = value;
        public static UUID FromString(string name) => new UUID(System.Guid.Parse(name));
        public override string ToString() => _value.ToString();
    }
}

namespace Java.IO
{
    /// <summary>A path on this machine's file system.</summary>
    public class File : Java.Lang.Object
    {
        readonly string _path;
        public File(string path) => _path = path;
        public string Name => System.IO.Path.GetFileName(_path.TrimEnd('/'));
        public string AbsolutePath => System.IO.Path.GetFullPath(_path);

        /// <summary>The entries of this folder, or null when it is not a readable folder (as in Java).</summary>
        public System.Threading.Tasks.Task<File[]> ListFilesAsync() => System.Threading.Tasks.Task.Run(() =>
        {
            try { return System.IO.Directory.GetFileSystemEntries(_path).Select(p => new File(p)).ToArray(); }
            catch (System.Exception) { return null; }
        });
    }
}

namespace Java.Nio
{
    public class ByteBuffer : Java.Lang.Object
    {
        public byte[] Array { get; }
        ByteBuffer(byte[] array) => Array = array;
        public static ByteBuffer Wrap(byte[] array) => new ByteBuffer(array);
    }
}
