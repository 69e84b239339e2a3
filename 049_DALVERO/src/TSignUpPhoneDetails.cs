using System;

namespace DALVERO
{
    /** Represents all details needed when signing-up. */
    public class TSignUpPhoneDetails
    {
        /// <summary>
        /// These are public fields, not properties. available holds one of three status words
        /// rather than an enum.
        /// </summary>
        public String mdn;

  /** Availability status. Either IN_USE, OUT_OF_RANGE or AVAILABLE. */
        public string available;

  /** True if the current account is already billed for this MDN */
  public Boolean alreadyBilled;

  /** True if the phone is high quality locatable */
  public Boolean highQualityLocatable;

  /** True if the phone is low quality locatable */
  public  Boolean lowQualityLocatable;

  /// <summary>
  /// Prints the mdn and every flag on a single line.
  /// </summary>
  public override String ToString() {
    return "[TSignUpPhoneDetails] mdn=" + mdn + ", available=" + available +
      ", alreadyBilled=" + alreadyBilled +
      ", highQualityLocatable=" + highQualityLocatable +
      ", lowQualityLocatable=" + lowQualityLocatable;
  }

    }
}
