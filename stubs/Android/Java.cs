// Stand-in for the Java runtime as Xamarin.Android binds it (Java.Lang, Java.IO, Java.Net) and for Android.Runtime.
using System;
using System.IO;
using System.Net.Http;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
    }

    public interface ICharSequence { }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value) { _value = value; }

        public override string ToString() => _value;
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class ClassCastException : RuntimeException
    {
        public ClassCastException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    // The process's memory as the .NET GC sees it.
    public sealed class Runtime : Object
    {
        private static readonly Runtime Instance = new Runtime();

        public static Runtime GetRuntime() => Instance;

        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        public long TotalMemory() => Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false));

        public long FreeMemory() => TotalMemory() - GC.GetTotalMemory(false);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }
        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }
        public File(File parent, string child) : this(parent.Path, child) { }

        public string Path { get; }

        /// <summary>
        /// Only the read-only attribute is checked, not the process's write permission as Java's
        /// canWrite does.
        /// </summary>
        public bool CanWrite() => (System.IO.File.Exists(Path) || Directory.Exists(Path))
            && (System.IO.File.GetAttributes(Path) & FileAttributes.ReadOnly) == 0;
    }
}

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        private readonly Uri _uri;

        /// <summary>
        /// A malformed spec throws UriFormatException here, not Java's MalformedURLException.
        /// </summary>
        public URL(string spec) { _uri = new Uri(spec); }

        public URLConnection OpenConnection() => new HttpURLConnection(_uri);
    }

    public abstract class URLConnection : Java.Lang.Object { }

    // A real HTTP request over HttpClient.
    public class HttpURLConnection : URLConnection
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly Uri _uri;
        private HttpResponseMessage _response;

        internal HttpURLConnection(Uri uri) { _uri = uri; }

        public string RequestMethod { get; set; } = "GET";

        public bool DoOutput { get; set; }

        public Stream InputStream
        {
            get
            {
                Connect();
                // An error status throws HttpRequestException here, where Java's HttpURLConnection
                // throws an IOException such as FileNotFoundException.
                return _response.EnsureSuccessStatusCode().Content.ReadAsStream();
            }
        }

        public void Connect() => _response ??= Client.Send(new HttpRequestMessage(new HttpMethod(RequestMethod), _uri));

        public void Disconnect() => _response?.Dispose();
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { }

    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
    }
}
