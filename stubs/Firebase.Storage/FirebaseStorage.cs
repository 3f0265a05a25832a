// Stand-in for the Firebase Storage client and its cloud server (FirebaseStorage.net is not
// served here): only the members FirebaseStorageHelper calls. Each object is a file under the
// folder named by the FIREBASE_STORAGE_ROOT environment variable, which stands for the bucket, and
// its download link is that file's file:// URI. A missing object fails the call.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        public FirebaseStorage(string storageBucket)
        {
        }

        public FirebaseStorageReference Child(string childRoot)
        {
            return new FirebaseStorageReference(childRoot);
        }
    }

    public class FirebaseStorageReference
    {
        private readonly string sPath;

        internal FirebaseStorageReference(string path)
        {
            sPath = path;
        }

        private string FullPath => Path.Combine(Environment.GetEnvironmentVariable("FIREBASE_STORAGE_ROOT"), sPath);

        private string ExistingPath => File.Exists(FullPath) ? FullPath : throw new FileNotFoundException("Object not found: " + sPath);

        public FirebaseStorageReference Child(string name)
        {
            return new FirebaseStorageReference(sPath + "/" + name);
        }

        public async Task<string> PutAsync(Stream stream)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FullPath));
            using (var file = File.Create(FullPath))
                await stream.CopyToAsync(file);
            return await GetDownloadUrlAsync();
        }

        public Task<string> GetDownloadUrlAsync()
        {
            return Task.FromResult(new Uri(ExistingPath).AbsoluteUri);
        }

        public Task DeleteAsync()
        {
            File.Delete(ExistingPath);
            return Task.CompletedTask;
        }
    }
}
