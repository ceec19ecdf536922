/*
 * Declares an internal class that has no fields or methods.
 */
namespace GARDANIA
{
    class InverseBearing
    {

        
        
    }
}
