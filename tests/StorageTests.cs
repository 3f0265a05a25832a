/*
 * Checks that upload, link and delete through FirebaseStorageHelper reach one file. The assembly
 * attribute runs every test serially, since they share FIREBASE_STORAGE_ROOT.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GamePuzzleTiles;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StorageTests
{
    [Fact]
    public async Task UploadGetAndDeleteReachOneFile()
    {
        Environment.SetEnvironmentVariable("FIREBASE_STORAGE_ROOT", Directory.CreateTempSubdirectory().FullName);
        var helper = new FirebaseStorageHelper();

        string link = await helper.UploadFile(new MemoryStream(new byte[] { 1, 2, 3 }), "PZ1", "PZ1.png");

        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(new Uri(link).LocalPath));
        Assert.Equal(link, await helper.GetFile("PZ1", "PZ1.png"));
        await helper.DeleteFile("PZ1", "PZ1.png");
        // Once the file is deleted, the stub cannot find it and the lookup throws.
        await Assert.ThrowsAsync<FileNotFoundException>(() => helper.GetFile("PZ1", "PZ1.png"));
    }
}
