/*
 * Delegate types for awaitable callbacks, with and without one argument.
 */
using System.Threading.Tasks;

namespace Ixnotia.Locker
{
    public delegate Task AsyncAction();
    public delegate Task AsyncAction<TParameter>(TParameter parameter);
}
