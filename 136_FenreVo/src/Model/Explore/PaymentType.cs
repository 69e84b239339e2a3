using FenreVo.Model.Shared;

namespace FenreVo.Model.Explore
{
    /// <summary>
    /// Payment option shown at checkout, ordered by Index and shown with a logo.
    /// </summary>
    public class PaymentType
    {
        /// <summary>
        /// Globally unique id, obtained from Talnono.  For example: PAYPOST_VISA, TALNONO_MASTERCARD, TALNONO_AMEX.
        /// </summary>
        public string Id { get; internal set; }

        /// <summary>
        /// Index for this issue for this publication in the returned issue list index (1..max)
        /// </summary>
        public int Index { get; internal set; }

        /// <summary>
        /// Associated display name for the credit card type
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Link object containing href for logo image
        /// </summary>
        public AtomLink LogoAtomLink { get; internal set; }
    }
}
