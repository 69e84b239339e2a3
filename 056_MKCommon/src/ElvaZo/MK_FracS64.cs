/*
 * Represents a signed 64-bit fraction as public Num and Den fields and provides comparisons and
 * arithmetic on it. Comparisons cross-multiply instead of dividing. _MK_Frac_GCDivS64 supplies the
 * common divisor used for reducing and for adding or subtracting over a smaller common
 * denominator. Most operations change their first argument in place and return that same object,
 * while MK_FracS64_Reciprocal builds a new one. The methods work on their arguments, not on the
 * instance they are called on.
 */
#pragma warning disable 1591

namespace ElvaZo
{
    public class MK_FracS64 {
        public long Num;
        public long Den;
        public MK_FracS64(long aNum, long aDen) {
            Num = aNum;
            Den = aDen;
        }

        /// <summary>
        /// Compares the fields one by one, so 1/2 and 2/4 are not Is but are Eq, since 1*4 equals
        /// 2*2.
        /// </summary>
        public bool MK_FracS64_Is (MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            return ((aFrac1.Num == aFrac2.Num) && (aFrac1.Den == aFrac2.Den));
        }

        public bool MK_FracS64_Eq(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            return ((aFrac1.Num * aFrac2.Den) == (aFrac1.Den * aFrac2.Num));
        }

        public bool MK_FracS64_NEq(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            return !MK_FracS64_Eq (aFrac1, aFrac2);
        }

        public bool MK_FracS64_Less(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            // With positive denominators, 1/3 is less than 1/2 because 1*2 < 3*1. The other
            // orderings are built from this test by swapping or negating it.
            return ((aFrac1.Num * aFrac2.Den) < (aFrac1.Den * aFrac2.Num));
        }

        public bool MK_FracS64_LessEq(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            return !MK_FracS64_Less(aFrac2, aFrac1);
        }

        public bool MK_FracS64_Greater(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            return MK_FracS64_Less(aFrac2, aFrac1);
        }

        public bool MK_FracS64_GreaterEq(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            return !MK_FracS64_Less(aFrac1, aFrac2);
        }

        public bool MK_FracS64_Signed(MK_FracS64 aFrac) {
            return ((0 > aFrac.Num) ^ (0 > aFrac.Den));
        }

        /// <summary>
        /// Euclid's algorithm: sav is always 0, so the loop runs until the remainder is zero. For
        /// gcd(12, 18) the pair goes 18,12 then 12,6 then 6,0, and 6 is returned. aVal2 must be
        /// nonzero, or the first % divides by zero.
        /// </summary>
        private static long _MK_Frac_GCDivS64(long aVal1, long aVal2) {
            long _MK_Frac_GCDivS64_tmp, _MK_Frac_GCDivS64_sav;
            do
            {
                _MK_Frac_GCDivS64_tmp = aVal1 % aVal2;
                aVal1 = aVal2;
                _MK_Frac_GCDivS64_sav = 0;
                aVal2 = _MK_Frac_GCDivS64_tmp;
            } while (_MK_Frac_GCDivS64_sav != _MK_Frac_GCDivS64_tmp);
            return (long)Util.MK_Abs_S64(aVal1);
        }

        public MK_FracS64 MK_FracS64_Abs(MK_FracS64 aFrac) {
            aFrac.Num = (long)Util.MK_Abs_S64(aFrac.Num);
            aFrac.Den = (long)Util.MK_Abs_S64(aFrac.Den);
            return aFrac;
        }


        public MK_FracS64 MK_FracS64_Reciprocal(MK_FracS64 aFrac) {
            MK_FracS64 _aFrac = new MK_FracS64(aFrac.Den, aFrac.Num);
            return _aFrac;
        }


        public MK_FracS64 MK_FracS64_Reduce(MK_FracS64 aFrac) {
            // For example, 6/8 reduces with gcd 2 to 3/4.
            long _MK_FracS64_Reduce_gcd = _MK_Frac_GCDivS64 (aFrac.Num, aFrac.Den);
            aFrac.Num /= _MK_FracS64_Reduce_gcd;
            aFrac.Den /= _MK_FracS64_Reduce_gcd;
            return aFrac;
        }


        public long MK_FracS64_Wholes(MK_FracS64 aFrac) {
            MKType.MK_ASSERT (0 != aFrac.Den);
            // Integer division truncates toward zero, so -7/2 gives -3.
            return (aFrac.Num / aFrac.Den);
        }


        public MK_FracS64 MK_FracS64_Rest(MK_FracS64 aFrac) {
            MKType.MK_ASSERT (0 != aFrac.Den);
            // The remainder keeps the numerator's sign, so 7/2 becomes 1/2.
            aFrac.Num = (aFrac.Num % aFrac.Den);
            return aFrac;
        }


        public MK_FracS64 MK_FracS64_Add(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            // Works over Den1*Den2/gcd. For 1/4 + 1/6 the gcd is 2, Num becomes 1*3 + 1*2 = 5 and
            // Den becomes 2*6 = 12. Den1 is divided inside the expression before the final
            // multiply.
            long _MK_FracS64_Add_gcd = _MK_Frac_GCDivS64 (aFrac1.Den, aFrac2.Den);
            aFrac1.Num = ((aFrac1.Num * (aFrac2.Den / _MK_FracS64_Add_gcd)) +
                          (aFrac2.Num * ((aFrac1.Den = (aFrac1.Den / _MK_FracS64_Add_gcd)))));
            aFrac1.Den *= aFrac2.Den;
            return aFrac1;
        }


        public static MK_FracS64 MK_FracS64_Sub(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            // Same scheme as addition: 1/4 - 1/6 gives 3 - 2 = 1 over 12.
            long _MK_FracS64_Sub_gcd = _MK_Frac_GCDivS64 (aFrac1.Den, aFrac2.Den);
            aFrac1.Num = ((aFrac1.Num * (aFrac2.Den / _MK_FracS64_Sub_gcd)) -
                          (aFrac2.Num * ((aFrac1.Den = (aFrac1.Den / _MK_FracS64_Sub_gcd)))));
            aFrac1.Den *= aFrac2.Den;
            return aFrac1;
        }

        public MK_FracS64 MK_FracS64_Mul(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            // No reduction is applied, so 1/2 times 2/3 leaves 2/6.
            aFrac1.Num *= aFrac2.Num;
            aFrac1.Den *= aFrac2.Den;
            return aFrac1;
        }


        public MK_FracS64 MK_FracS64_Div(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            // Multiplies by the reciprocal, so 1/2 divided by 3/4 gives 4/6 without reduction.
            aFrac1.Num *= aFrac2.Den;
            aFrac1.Den *= aFrac2.Num;
            return aFrac1;
        }


        public MK_FracS64 MK_FracS64_Mod(MK_FracS64 aFrac1, MK_FracS64 aFrac2) {
            // Both operands are brought onto the denominator Den1*Den2 before taking the
            // remainder; for example, 3/4 mod 1/2 gives 6 % 4 = 2 over 8. The first argument is
            // changed in place.
            aFrac1.Num = ((aFrac1.Num * aFrac2.Den) % (aFrac2.Num * aFrac1.Den));
            aFrac1.Den *= aFrac2.Den;
            return aFrac1;
        }

        public static MK_FracS64 MK_FracS64_Scale(MK_FracS64 aFrac, long aDen, bool aRnd) {
            // Rescales to denominator aDen. aRnd adds half the old denominator before the
            // truncating division, so 2/3 scaled to tenths gives 7/10 with rounding and 6/10
            // without.
            aFrac.Num = (((aFrac.Num * aDen) + (aRnd ? (aFrac.Den >> 1) : 0)) / aFrac.Den);
            aFrac.Den = aDen;
            return aFrac;
        }
    }
}
