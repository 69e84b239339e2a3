/*
 * Declares a logging contract with separate app error, system and debug channels, where the error
 * and system logs can be read back as text.
 */
using velneNex.Umbrella.Presentation;
using System;

namespace Valraria.InfraStructure.Utilities
{
    public interface ILogging
    {
        void PrintToAppErrorLog(Exception ex);
        void PrintToAppErrorLog(String err);
        void PrintToSystemLog(String msg);
        void PrintToDebugLog(String msg);
        String GetAppErrorLogContent();
        String GetSystemLogContent();
    }
}
