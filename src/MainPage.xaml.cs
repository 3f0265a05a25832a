/*
 * Runs a 3×3 sliding-tile puzzle: eight picture tiles fetched from Firebase Storage fill a grid
 * whose bottom-right cell starts empty, and tapping a tile next to the empty cell slides it there.
 * Each tile button keeps its current "column;row" in CommandParameter, and arrEmpty keeps the
 * empty cell, so moving, adjacency and the solved check all work on those strings rather than on
 * the grid. FnInitPUZZLE rebuilds the solved board and, when asked, _RundomPUZZLE scrambles it
 * with legal slides before input is enabled. Each move updates the move count, the mm:ss clock and
 * an interstitial ad counter. Static fields share the move, ad, empty-cell and score-start state
 * between page instances.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Storage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace GamePuzzleTiles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {

        /// <summary>
        /// Start of the on-screen clock, set once shuffling ends; _fnRefreshTime compares only its
        /// time of day with the current time of day.
        /// </summary>
        private DateTime dtPuzzleTime;
        /// <summary>
        /// Start of the final score, set in FnInitPUZZLE before shuffling, so the score and the
        /// on-screen clock count from slightly different moments.
        /// </summary>
        private static TimeSpan dtSpanStart;
        public List<string> vListPathPZi;
        /// <summary>
        /// Column and row of the empty cell as strings; each accepted move replaces it with the old
        /// position of the tile that moved, and FnInitPUZZLE resets it to the bottom-right cell.
        /// </summary>
        private static string[] arrEmpty = new string[] { "2", "2" };
        private static int iNbUserMOVE = 0;
        /// <summary>
        /// Counts accepted moves, shuffle slides included, toward the next interstitial ad; being
        /// static, it carries over between games and pages.
        /// </summary>
        private static int iNbAdsINTERSTITIAL = 0;
        
        /// <summary>
        /// Used both as the Storage folder for the tile files and, through its number after "PZ",
        /// to pick the preview picture.
        /// </summary>
        private string sPrefixPic = "PZ1";
        private int iBorderWidth = 1;
        private Color cBorderColor = Color.AliceBlue;
        ActivityIndicator vActivityIndicator = new ActivityIndicator() { IsRunning = false, Color = Color.Blue };

        public MainPage(string PrefixPic)
        {
            InitializeComponent();
            
            this.BackgroundColor = Color.WhiteSmoke;
            NavigationPage.SetBackButtonTitle(this, "Back");
            this.Title = "Puzzle-Tiles";
            this.BackgroundImage = "background.png";
            sPrefixPic = PrefixPic;


            #region Manage PZ's Files ( load local path )

            vListPathPZi = new List<string>();

            // Each download is awaited synchronously, so the constructor waits for all eight files
            // to arrive before the page can finish building.
            // The list order is fixed: the "_9" file sits at index 0 and the "_2" file at index 7.
            // _InitPICTURE reads these indexes by position, so changing this order reshuffles the
            // solved picture.
            vListPathPZi.Add(Task.Run(async () => { return await App.vFirebaseStorageHelper.GetFile(sPrefixPic, sPrefixPic + "_9.png"); }).Result);
            vListPathPZi.Add(Task.Run(async () => { return await App.vFirebaseStorageHelper.GetFile(sPrefixPic, sPrefixPic + "_8.png"); }).Result);
            vListPathPZi.Add(Task.Run(async () => { return await App.vFirebaseStorageHelper.GetFile(sPrefixPic, sPrefixPic + "_7.png"); }).Result);
            vListPathPZi.Add(Task.Run(async () => { return await App.vFirebaseStorageHelper.GetFile(sPrefixPic, sPrefixPic + "_6.png"); }).Result);
            vListPathPZi.Add(Task.Run(async () => { return await App.vFirebaseStorageHelper.GetFile(sPrefixPic, sPrefixPic + "_5.png"); }).Result);
            vListPathPZi.Add(Task.Run(async () => { return await App.vFirebaseStorageHelper.GetFile(sPrefixPic, sPrefixPic + "_4.png"); }).Result);
            vListPathPZi.Add(Task.Run(async () => { return await App.vFirebaseStorageHelper.GetFile(sPrefixPic, sPrefixPic + "_3.png"); }).Result);
            vListPathPZi.Add(Task.Run(async () => { return await App.vFirebaseStorageHelper.GetFile(sPrefixPic, sPrefixPic + "_2.png"); }).Result);

            #endregion

            //display source Picture
            int _ind = Convert.ToInt32(sPrefixPic.Replace("PZ", ""));
            // The prefix is read as a 1-based number, so "PZ1" gives 1 and selects
            // vListPathUri[0]; any other text left after removing "PZ" makes Convert.ToInt32
            // throw.
            string _uriPath = App.vListPathUri[_ind - 1];
            imgPuzzle.Source = ImageSource.FromUri(new  Uri(_uriPath));

            // Passing true shuffles at once, so the first game opens scrambled and with input
            // enabled.
            FnInitPUZZLE(true);
        }


        private void Imgbtn00_Clicked(object sender, EventArgs e)
        {
            // The cast lets one handler serve whichever tile raised the event.
            ImageButton imgBTN = (ImageButton)sender;

            _MoveBLOCK(ref imgBTN);

            // The check also runs after a refused tap, which changes no position, so it cannot
            // report a false win.
            if (_VerificatPUZZLE())
            {

                TimeSpan dt = DateTime.Now.TimeOfDay;
                // Duration() keeps the elapsed time non-negative, and the result uses TimeSpan's
                // default hh:mm:ss format.
                string _score = dt.Subtract(dtSpanStart).Duration().ToString();

                this.DisplayAlert("Game over", "Number of shots: " + iNbUserMOVE.ToString() +
                    " / duration: " + _score, "OK");
                // Disabling the grid freezes the solved board until a reset or restart.
                this.myGridPuzzle.IsEnabled = false;
            }


        }

        private void PbReset_Clicked(object sender, EventArgs e)
        {
            // Without the shuffle flag, FnInitPUZZLE shows the solved board and leaves the grid
            // disabled until a restart.
            FnInitPUZZLE();
        }

        private void FnInitPUZZLE(bool bRundomPICTURE = false)
        {

            // Input stays off while the board is rebuilt; only the shuffle branch turns it back
            // on.
            this.myGridPuzzle.IsEnabled = false;


            //mise sous forme de grille
            this._InitPICTURE();

            // Children.Add takes column then row, so Imgbtn01 goes to column 0, row 1; the digits
            // in each name and CommandParameter are column;row, and cell (2,2) is left empty.
            this.myGridPuzzle.Children.Add(Imgbtn00, 0, 0);
            this.myGridPuzzle.Children.Add(Imgbtn01, 0, 1);
            this.myGridPuzzle.Children.Add(Imgbtn02, 0, 2);
            this.myGridPuzzle.Children.Add(Imgbtn10, 1, 0);
            this.myGridPuzzle.Children.Add(Imgbtn11, 1, 1);
            this.myGridPuzzle.Children.Add(Imgbtn12, 1, 2);
            this.myGridPuzzle.Children.Add(Imgbtn20, 2, 0);
            this.myGridPuzzle.Children.Add(Imgbtn21, 2, 1);

            
            //assignation des positions
            Imgbtn00.CommandParameter = "0;0";
            Imgbtn01.CommandParameter = "0;1";
            Imgbtn02.CommandParameter = "0;2";
            Imgbtn10.CommandParameter = "1;0";
            Imgbtn11.CommandParameter = "1;1";
            Imgbtn12.CommandParameter = "1;2";
            Imgbtn20.CommandParameter = "2;0";
            Imgbtn21.CommandParameter = "2;1";

            //block vide
            arrEmpty = new string[] { "2", "2" };

            dtSpanStart = DateTime.Now.TimeOfDay;
            this.lblPuzzle.Text = "Prêt ...";
            iNbUserMOVE = 0;


            //mélange des images
            if (bRundomPICTURE)
            {
                this._RundomPUZZLE();                      
                this.myGridPuzzle.IsEnabled = true;
            }


        }


        private bool _VerificatPUZZLE()
        {
            //verificator the solution = goal !
            return (Imgbtn00.CommandParameter.ToString() == "0;0"
                                && Imgbtn01.CommandParameter.ToString() == "0;1"
                                && Imgbtn02.CommandParameter.ToString() == "0;2"
                                && Imgbtn10.CommandParameter.ToString() == "1;0"
                                && Imgbtn11.CommandParameter.ToString() == "1;1"
                                && Imgbtn12.CommandParameter.ToString() == "1;2"
                                && Imgbtn20.CommandParameter.ToString() == "2;0"
                                && Imgbtn21.CommandParameter.ToString() == "2;1");
        }

        private void _InitPICTURE()
        {
            // Indexes fill the board row by row: 0 to 2 go to row 0 (Imgbtn00, Imgbtn10,
            // Imgbtn20), 3 to 5 to row 1, and 6 and 7 to row 2.
            Imgbtn00.Source = ImageSource.FromUri(new Uri(vListPathPZi[0]));
            Imgbtn10.Source = ImageSource.FromUri(new Uri(vListPathPZi[1]));
            Imgbtn20.Source = ImageSource.FromUri(new Uri(vListPathPZi[2]));
            Imgbtn01.Source = ImageSource.FromUri(new Uri(vListPathPZi[3]));
            Imgbtn11.Source = ImageSource.FromUri(new Uri(vListPathPZi[4]));
            Imgbtn21.Source = ImageSource.FromUri(new Uri(vListPathPZi[5]));
            Imgbtn02.Source = ImageSource.FromUri(new Uri(vListPathPZi[6]));
            Imgbtn12.Source = ImageSource.FromUri(new Uri(vListPathPZi[7]));

            Imgbtn00.BorderWidth = iBorderWidth;
            Imgbtn00.BorderColor = cBorderColor;
            Imgbtn01.BorderWidth = iBorderWidth;
            Imgbtn01.BorderColor = cBorderColor;
            Imgbtn02.BorderWidth = iBorderWidth;
            Imgbtn02.BorderColor = cBorderColor;
            Imgbtn10.BorderWidth = iBorderWidth;
            Imgbtn10.BorderColor = cBorderColor;
            Imgbtn11.BorderWidth = iBorderWidth;
            Imgbtn11.BorderColor = cBorderColor;
            Imgbtn12.BorderWidth = iBorderWidth;
            Imgbtn12.BorderColor = cBorderColor;
            Imgbtn20.BorderWidth = iBorderWidth;
            Imgbtn20.BorderColor = cBorderColor;
            Imgbtn21.BorderWidth = iBorderWidth;
            Imgbtn21.BorderColor = cBorderColor;

        }

        private void _RundomPUZZLE()
        {
            //démarque ActivityIndiocator
            this.vActivityIndicator.IsRunning = true;

            //vide zone image
            this.myGridPuzzle.IsVisible = false;

            // puzzle
            ImageButton[] imgbtnS = {
                Imgbtn00, Imgbtn01, Imgbtn02,
                Imgbtn10, Imgbtn11, Imgbtn12,
                Imgbtn20, Imgbtn21 };

            // rundom list of img PUZZLES
            Random rdnmb = new Random(DateTime.Now.Second);
            for (int iLoop = 0; iLoop < 21; iLoop++)
            {
                // Each pass picks random buttons until one is next to the empty cell and slides it
                // there; an odd count of slides never ends on the solved board.
                int _ind;
                // The retry always ends, because at least two tiles touch the empty cell wherever
                // it is on a 3×3 board.
                do
                    _ind = rdnmb.Next(0, 8);
                while (!_CanMove(imgbtnS[_ind].CommandParameter.ToString(), Convert.ToInt32(arrEmpty[0]), Convert.ToInt32(arrEmpty[1])));
                // Shuffle slides are not counted as user moves. They still advance the ad counter
                // and refresh the clock.
                this._MoveBLOCK(ref imgbtnS[_ind], true);
            }

            //horloge 
            dtPuzzleTime = DateTime.Now;

            //on peut commence
            this.myGridPuzzle.IsEnabled = true;

            //init score
            this.lblPuzzle.Text = "00";
            // Shows about 00:00, since dtPuzzleTime was set just above.
            _fnRefreshTime();


            //remet en route..
            this.myGridPuzzle.IsVisible = true;

            this.vActivityIndicator.IsRunning = false;
        }

        /// <summary>
        /// The shuffle passes true because it has already checked adjacency, so _CanMove is skipped
        /// and the move is not counted as a user move.
        /// </summary>
        private void _MoveBLOCK(ref ImageButton imgBTN, bool bRundom = false)
        {

            // The clock refreshes before the adjacency check, so even a refused tap updates the
            // shown time.
            this._fnRefreshTime();

            int iEmptyPosX = Convert.ToInt32(arrEmpty[0]);
            int iEmptyPosY = Convert.ToInt32(arrEmpty[1]);


            string _curentPOS = imgBTN.CommandParameter.ToString();

            //exchange current + empty Postions
            if (!bRundom && !_CanMove(_curentPOS, iEmptyPosX, iEmptyPosY))
            {
                return;
            }

            //setup block img to defner position
            myGridPuzzle.Children.Add(imgBTN, iEmptyPosX, iEmptyPosY);
            // Example: a tile at "1;2" with the empty cell at "2;2" becomes "2;2", and arrEmpty
            // becomes {"1","2"}.
            string _cPOS = iEmptyPosX.ToString() + ";" + iEmptyPosY.ToString();
            imgBTN.CommandParameter = _cPOS;


            //setup empty block to usersPosztion
            arrEmpty = _curentPOS.Split(';');
            


            //user to counter
            if (!bRundom)
            {
                iNbUserMOVE += 1;
                this.lblPuzzle.Text = iNbUserMOVE.ToString();
            }
            #region Controller ADS - INTERSTITIAL

            //propose 1 ADS - INTERSTITIAL
            if (iNbAdsINTERSTITIAL > 30)
            {
                // The counter must pass 30, so it climbs to 31 and the 32nd accepted move shows
                // the ad and resets it to 0 without being counted.
                DependencyService.Get<IAdInterstitial>().ShowAd();
                iNbAdsINTERSTITIAL = 0;
                return;
            }
                

            else
                iNbAdsINTERSTITIAL += 1;
            #endregion
            
        }

        /// <summary>
        /// Two cells are adjacent only if they share a row or a column and differ by one in the
        /// other coordinate.
        /// </summary>
        private bool _CanMove(string sCurrentPOS, int iEmptyX, int iEmptyY)
        {
            string[] arrPOS = sCurrentPOS.Split(';');
            int iCurrentX = Convert.ToInt32(arrPOS[0]);
            int iCurrentY = Convert.ToInt32(arrPOS[1]);


            // Example: a tile at "1;2" with the empty cell at "2;2" passes here, but a diagonal
            // tile at "1;1" fails both tests and returns false.
            if (iCurrentX + 1 == iEmptyX || iCurrentX - 1 == iEmptyX)
                if (iCurrentY == iEmptyY)
                    return true;

            if (iCurrentY + 1 == iEmptyY || iCurrentY - 1 == iEmptyY)
                if (iCurrentX == iEmptyX)
                    return true;

            return false;
        }

        private void _fnRefreshTime()
        {
            // Only times of day are compared, and the label changes only on a move or when a
            // shuffle ends, not on a timer; the mm:ss format drops any hours.
            TimeSpan dt = DateTime.Now.TimeOfDay.Subtract(dtPuzzleTime.TimeOfDay);
            this.lblPuzzleTime.Text = dt.ToString(@"mm\:ss");
        }
        
        private void BtnShare_Clicked(object sender, EventArgs e)
        {
        }

        private void BtnExit_Clicked(object sender, EventArgs e)
        {
            // Asks the current process's main window to close.
            System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
        }

        private async void BtnRestart_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only when the player picks "Start"; "Cancel" leaves the
            // current game as it is.
            if (!await this.DisplayAlert("Start a new game ? ", "Puzzle", "Start", "Cancel"))
                return;

            FnInitPUZZLE(true);
        }
    }

    

}
