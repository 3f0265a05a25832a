// Stand-in for the phone platform that Xamarin.Forms and the app expect (the Android/iOS
// renderers and the ad SDK are not rebuilt): the platform services, the system resources and the
// interstitial ad, with only what this app reaches; the rest is not implemented.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GamePuzzleTiles;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public class PlatformServices : IPlatformServices
    {
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public IIsolatedStorageFile GetUserStoreForApplication() => new UserStore();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public bool IsInvokeRequired => throw new NotImplementedException();
        public string RuntimePlatform => throw new NotImplementedException();
        public void BeginInvokeOnMainThread(Action action) => throw new NotImplementedException();
        public Ticker CreateTicker() => throw new NotImplementedException();
        public string GetHash(string input) => throw new NotImplementedException();
        public string GetMD5Hash(string input) => throw new NotImplementedException();
        public Color GetNamedColor(string name) => throw new NotImplementedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotImplementedException();
        public void OpenUriAction(Uri uri) => throw new NotImplementedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotImplementedException();
        public void QuitApplication() => throw new NotImplementedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotImplementedException();
    }

    // The image cache's folder, under the temporary folder; no picture is downloaded, so no file
    // in it is read or written.
    public class UserStore : IIsolatedStorageFile
    {
        private static readonly string sRoot = Path.Combine(Path.GetTempPath(), "GamePuzzleTiles");

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Path.Combine(sRoot, path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(sRoot, path)));
        public Task<bool> GetFileExistsAsync(string path) => throw new NotImplementedException();
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => throw new NotImplementedException();
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => throw new NotImplementedException();
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => throw new NotImplementedException();
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class AdInterstitial : IAdInterstitial
    {
        public void ShowAd() => Console.WriteLine("** A full-screen ad is shown **");
    }
}
