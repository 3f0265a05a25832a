/*
 * Shows up to four pictures from App.vListPathUri as image buttons in a two-by-two grid, with an
 * ad banner below, inside a vertical scroll view. Each button carries "PZ" plus its 1-based list
 * position, and tapping one opens a MainPage built from that name. When the list is empty the page
 * keeps only its title and background.
 */
using System;
using Xamarin.Forms;

namespace GamePuzzleTiles
{
    public class PagePictures : ContentPage
    {
        /// <summary>
        /// Fixed height for both grid rows; the grid divides the width between the two columns.
        /// </summary>
        int _iHeightRows = 160;

        public PagePictures()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, "Back");
            BackgroundColor = Color.WhiteSmoke;
            BackgroundImage = "background.png";
            Title = "Select Puzzle.";


            if (App.vListPathUri.Count > 0)
            {

                Grid grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = _iHeightRows },
                        new RowDefinition { Height = _iHeightRows }
                    },

                    ColumnDefinitions =
                    {
                        new ColumnDefinition { },
                        new ColumnDefinition { }
                    },

                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = 1,
                    Margin = 1,
                    RowSpacing = 2,
                    ColumnSpacing = 2
                };

                // This is the 1-based position in the URI list, and it advances only when a cell
                // gets a tile, so cells fill row by row: with three URIs, PZ1 and PZ2 take the top
                // row and PZ3 the lower left cell.
                int v = 1;
                for (int r = 0; r < grid.RowDefinitions.Count; r++)
                {
                    for (int c = 0; c < grid.ColumnDefinitions.Count; c++)
                    {
                        // URIs past the fourth never get a cell, and a shorter list leaves the
                        // last cells empty.
                        if (v <= App.vListPathUri.Count)
                        {
                            string vImageName = "PZ" + v.ToString();
                            string vURL = App.vListPathUri[v-1];

                            v++;

                            // new Uri needs an absolute address, so a malformed entry throws out
                            // of the constructor.
                            ImageButton myImage = new ImageButton()
                            {
                                Source = ImageSource.FromUri(new Uri(vURL)),
                                CommandParameter = vImageName,

                                Aspect = Aspect.Fill,
                                BorderWidth = 1.0,
                                BorderColor = Color.Gray
                            };

                            myImage.Clicked += VBtnTemplate_Clicked;

                            // The argument order is column, then row.
                            grid.Children.Add(myImage, c, r);
                        }
                    }
                }

                StackLayout stkBase = new StackLayout
                {
                    Children = { grid
                        , new AdBanner
                            {
                            HeightRequest = 50,
                            IsVisible = true,
                            BackgroundColor = Color.Transparent
                            }
                    }
                    , Padding = 6
                    , Margin = 2
                };

                this.Content = new ScrollView
                { Orientation = ScrollOrientation.Vertical, Content = stkBase };
            }
        }

        async void VBtnTemplate_Clicked(object sender, EventArgs e)
        {
            // Reads back the PZ name stored when the button was built.
            string vImageName = ((ImageButton)sender).CommandParameter.ToString();
            // A tile whose link cannot be fetched leaves the covers shown, as a missing cover
            // ends the list in App.
            try
            {
                // Any exception from building or pushing MainPage is caught and dropped, so the
                // tap does nothing.
                await Navigation.PushAsync(new MainPage(vImageName));
            }
            catch (Exception)
            {}
        }
    }
}
