using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
   // Gender value that may be provided as part of a `AdRequest`.
   //
   // Accepted values are:
   // - `Gender.Unknown`: Default gender value when gender is not specified in `AdRequest.Builder`.
   // - `Gender.Male`: Gender value when the user is male.
   // - `Gender.Female`: Gender value when the user is female.
   public enum Gender
   {
      /// <summary>
      /// Unknown is 0, the enum default, so an unset field reads as Unknown.
      /// </summary>
      Unknown,
      Male,
      Female
   }
}
