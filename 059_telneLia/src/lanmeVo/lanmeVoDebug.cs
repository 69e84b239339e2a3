/*
 * The WriteLine overloads pass text to PrintString, and the one-argument form uses an empty first
 * string.
 */
namespace lanmeVo
{
    public class lanmeVoDebug
    {
        public static void WriteLine(string string1, string string2)
        {
            PrintString(string1, string2);
        }

        public static void WriteLine(string string1)
        {
            PrintString("", string1);
        }

        public static void PrintString(string string1, string string2)
        {
            // string2 must be non-null because its Length is read.
            int length = string2.Length;
            if (length > 500)
            {
                int offset = 0;
                // Steps through the text in 500-character chunks; for 1200 characters, offset ends
                // at 1000 and length at 200.
                while (length > 500)
                {
                    offset = offset + 500;
                    length = length - 500;
                }

                if (string1.Length == 0)
                    return;
            }
        }
    }
}
