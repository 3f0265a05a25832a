/*
 * Contract with one parameterless method, ShowAd, that returns nothing.
 */
namespace GamePuzzleTiles
{
	public interface IAdInterstitial
	{
		void ShowAd();
	}
}
