// Stands in for LuaJ's org.luaj.vm.LInteger: an integral number.
namespace org.luaj.vm
{
    public sealed class LInteger : LNumber
    {
        private readonly long m_value;

        public LInteger(long value) { m_value = value; }

        public static LInteger valueOf(int value) { return new LInteger(value); }
        public static LInteger valueOf(long value) { return new LInteger(value); }

        public override bool Integer { get { return true; } }
        public override long toNativeLong() { return m_value; }
        public override double toNativeDouble() { return m_value; }
        public override string toNativeString() { return m_value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public override object toNativeValue() { return (int)m_value; }
        public override LValue luaUnaryMinus() { return new LInteger(-m_value); }
    }
}
