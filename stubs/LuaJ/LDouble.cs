// Stands in for LuaJ's org.luaj.vm.LDouble: a non-integral number (numberOf gives an LInteger for integral values).
namespace org.luaj.vm
{
    public sealed class LDouble : LNumber
    {
        private readonly double m_value;

        public LDouble(double value) { m_value = value; }

        public static LDouble valueOf(double value) { return new LDouble(value); }

        public static LNumber numberOf(double value)
        {
            return value == System.Math.Floor(value) && System.Math.Abs(value) <= long.MaxValue ? (LNumber)new LInteger((long)value) : new LDouble(value);
        }

        public override long toNativeLong() { return (long)m_value; }
        public override double toNativeDouble() { return m_value; }
        public override string toNativeString() { return Format(m_value); }
        public override object toNativeValue() { return m_value; }
        public override LValue luaUnaryMinus() { return new LDouble(-m_value); }
    }
}
