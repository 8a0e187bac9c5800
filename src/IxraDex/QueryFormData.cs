/*
 * Declares a delegate that takes one object argument and returns an object result.
 */
namespace IxraDex
{
    public delegate object QueryFormData(object obj);
}
