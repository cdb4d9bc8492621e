/*
 * Declares an empty internal class, which gets only object's inherited members and a default
 * constructor.
 */
using System.Runtime.CompilerServices;
namespace MIVOVEX.ML.BackgroundSysTray
{
    class EscapeCallGen10
    {
    }
}
