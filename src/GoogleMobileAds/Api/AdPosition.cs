using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
   // The position where an ad should be placed within a user's view.
   // Accepted values are:
   //   - `Top`: Positions an ad to appear at the top of the screen.
   //   - `Bottom`: Positions an ad to appear at the bottom of the screen.
   //   - `TopLeft`: Positions an ad to appear at the top left of the screen. Only available for banner
   //      ads.
   //   - `TopRight`: Positions an ad to appear at the top right of the screen. Only available for
   //      banner ads.
   //   - `BottomLeft`: Positions an ad to appear at the bottom left of the screen. Only available for
   //      banner ads.
   //   - `BottomRight`: Positions an ad to appear at the bottom right of the screen. Only available
   //      for banner ads.
   //   - `Center`: Positions an ad to appear in the center of the screen. Only available for banner
   //      ads.
   public enum AdPosition
   {
      /// <summary>
      /// Members are numbered 0 to 6 in this order, so inserting or reordering changes what any
      /// cast integer means.
      /// </summary>
      Top,
      Bottom,
      /// <summary>
      /// From here on every value applies to banners only.
      /// </summary>
      TopLeft,
      TopRight,
      BottomLeft,
      BottomRight,
      Center
   }
}
