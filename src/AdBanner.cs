/*
 * Defines a Xamarin.Forms view for an ad banner that stores a chosen size, defaulting to a
 * standard banner on an AliceBlue background.
 */
using Xamarin.Forms;

namespace GamePuzzleTiles
{
    public class AdBanner: View
    {
        public Sizes Size { get; set; }

        public enum Sizes
        {
            Standardbanner = 0,
            LargeBanner = 1,
            MediumRectangle = 2,
            FullBanner = 3,
            Leaderboard = 4,
            SmartBannerPortrait = 5
        }

        public AdBanner()
        {
            this.BackgroundColor = Color.AliceBlue;
            // Size has a public setter, so callers can replace this default after construction.
            this.Size = Sizes.Standardbanner;

        }
    }
}
