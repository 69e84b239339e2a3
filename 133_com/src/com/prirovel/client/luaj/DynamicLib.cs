/*
 * Contract for a loadable library: onRegister receives an application context and the Sys object.
 */
namespace com.prirovel.client.luaj
{
    public interface DynamicLib
    {
        void onRegister(object appContext, com.prirovel.client.sys.Sys sys);
    }
}
