using ElvaZo;

namespace MKCommon
{
    /**
        State machine interface to provide player independent mechanism for
        configuring various event driven state updates over time.
        JAVA-MODIFIED
    */
    public class State
    {
        /* Section: Typedefs */

        /**
          Function: MK_StateFunc
          Callback function signature for state function.

          Parameters:
          aObj - Pointer to object that called.
          aWas - Previous State
          aIs - Current State
         */
        public delegate void MK_StateFunc(object aObj, /* aObj is a _SC(SMK_EVDispatcher,*)*/ MK_State aWas, MK_State aIs);

        /**
            Function: MK_State_IsActive

            Return:
            active (_TRUE) or inactive (_FALSE)
         */
        public static bool MK_State_IsActive(MK_State aStat)
        {
            // Only Playing counts as active; Idle and Stopped do not.
            return ((MK_State.MK_kState_Playing == aStat));
        }

        /**
            Function: MK_State_ToCStr

            Parameters:
            MK_state - State enumeration

            Return:
            state as text
        */
        public static string MK_State_ToCStr(MK_State aStat)
        {
            // Any other value, including ones added later, comes back as "Unknown".
            switch (aStat)
            {
                case MK_State.MK_kState_Idle: return ("Idle");
                case MK_State.MK_kState_Stopped: return ("Stopped");
                case MK_State.MK_kState_Playing: return ("Playing");
                default: break;
            }
            return ("Unknown");
        }
    }
}
