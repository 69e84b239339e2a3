/*
 * Defines two language values, EN and SP, as an enum.
 */
namespace com.quavizo {
    public enum PhoneLanguage {
        EN,
		SP
    }
}
