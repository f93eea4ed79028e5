/*
 * Declares an empty public class with no fields or methods.
 */
namespace ClsGenTable
{
    public class genTable
    {
    }
}
