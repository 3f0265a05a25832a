using System;
using System.Threading.Tasks;
using System.IO;

using Firebase.Storage;

namespace GamePuzzleTiles
{
    public class FirebaseStorageHelper
    {
        FirebaseStorage firebaseStorage = new FirebaseStorage("your-project-id.appspot.com");
        private string sAPPRoot = "APPRoot";

        public FirebaseStorageHelper()
        {

        }

        public async Task<string> UploadFile(Stream fileStream, string sFolder, string sFileName)
        {
            // Every object sits under APPRoot/sFolder/sFileName, so upload, link and delete must
            // get the same folder and name to reach one file.
            // PutAsync resolves to the uploaded file's download URL, returned here.
            return await firebaseStorage
            .Child(sAPPRoot + "/" + sFolder)
            .Child(sFileName)
            .PutAsync(fileStream);
        }

        public async Task<string> GetFile(string sFolder, string sFileName)
        {
            return await firebaseStorage
            .Child(sAPPRoot + "/" + sFolder)
            .Child(sFileName)
            .GetDownloadUrlAsync();
        }


        public async Task DeleteFile(string sFolder, string sFileName)
        {
            await firebaseStorage
            .Child(sAPPRoot + "/" + sFolder)
            .Child(sFileName)
            .DeleteAsync();
        }
    }
}
