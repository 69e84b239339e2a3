using System;
using System.Linq;
using System.Reflection;
using ElvaZo;

namespace MKCommon
{
    /**
        Configuration interface.
        JAVA-MODIFIED
    */
    public class MK_Config
    {
        //JAVA-MODIFIED
        public static string MK_VERSION = (new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version).ToString();
        /// <summary>
        /// Static initialiser; GetRevision must not depend on static fields declared after this
        /// one.
        /// </summary>
        public static string MK_REV = GetRevision();
        public static string MK_BUILD = "?";
        public static string MK_PLATFORM = "WinPhone7";
        /* ARCH: ..., "i686", "amd64", "arm_v7_le", "mips_be", ... */
        public static string MK_ARCH = "?";

        /* min buffer before a replaying state is entered */
        public long mBufferMin = Time.MK_Time_Init(((long)(1)), ((uint)(1)), MKResult.MK_FALSE);
        /* don't enter buffering before this time */
        public long mBufferThs = Time.MK_Time_Init(((long)(12)), ((uint)(1)), MKResult.MK_FALSE);
        /* Idle time after which data is considered to be dropped (during buffering) */
        public long mTimeOutDataAfter = Time.MK_Time_Init(((long)(10)), ((uint)(1)), MKResult.MK_FALSE);

        /// <summary>
        /// Zero by default; what zero means is up to the caller of the getter.
        /// </summary>
        public uint mStatInterval = ((uint)(0));

        /**
            Read the revision from the assembly configuration attribute.

            Return:
            SDK revision, "?" if none is set
        */
        private static string GetRevision()
        {
            string d;
            d = "?";
            // The first AssemblyConfigurationAttribute wins; with none the revision stays "?".
            foreach (object e in Assembly.GetExecutingAssembly().GetCustomAttributes(false))
            {
                AssemblyConfigurationAttribute a;
                if (null != (a = e as AssemblyConfigurationAttribute))
                {
                    d = a.Configuration;
                    break;
                }
            }
            return d;
        }

        public MK_Config()
        {
        }

        public void MK_Config_Free()
        {
            // not doin much
        }

        /**
           Function: MK_Config_GetBufferMin
           Get mixed audio/video start playback
        */
        public long MK_Config_GetBufferMin()
        {
            return (mBufferMin);
        }

        /**
           Function: MK_Config_GetBufferThs
           Get mixed audio/video (re)start playback
        */
        public long MK_Config_GetBufferThs()
        {
            return (mBufferThs);
        }

        /**
           Function: MK_Config_GetTimeOutDataAfter
           Get timeout after which data (during buffering) is considered as idling and is dropped
        */
        public long MK_Config_GetTimeOutDataAfter()
        {
            return (mTimeOutDataAfter);
        }

        /**
           Function: MK_Config_GetStatInterval
           Get statistics interval
        */
        public uint MK_Config_GetStatInterval()
        {
            return (mStatInterval);
        }

    }
}
