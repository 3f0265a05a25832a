/*
 * Loads the paths of four puzzle images from Firebase Storage into a shared static list, then
 * opens the picture page in a navigation stack. An exception ends the loading loop, and the list
 * keeps only the paths already added.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace GamePuzzleTiles
{
    public partial class App : Xamarin.Forms.Application
    {
        public static FirebaseStorageHelper vFirebaseStorageHelper = new FirebaseStorageHelper();
        /// <summary>
        /// Entry k holds the path for puzzle PZ(k+1).
        /// </summary>
        public static List<string> vListPathUri;
        int iNB_PZ = 4;

        public App ()
        {
            InitializeComponent();
            App.vListPathUri = new List<string>();
            try
            {
                for ( int i = 1; i <= this.iNB_PZ ; i++)
                {
                    String sPZi = "PZ" + i.ToString();
                    // Blocks until GetFile finishes; for i = 3 it asks folder "PZ3" for "PZ3.png".
                    string vPathUri = Task.Run(async () => await vFirebaseStorageHelper.GetFile(sFolder: sPZi, sFileName: sPZi + ".png")).Result;
                    App.vListPathUri.Add( vPathUri );
                }
                    
            }
            catch ( Exception e )
            {}

            MainPage = new NavigationPage (new PagePictures());
        }

        protected override void OnStart ()
        {}

        protected override void OnSleep ()
        {}

        protected override void OnResume ()
        {}
    }
}
