/*
 * Declares a delegate type for methods that take no arguments and return nothing.
 */
namespace IxraDex
{
    public delegate void ControlSecondForm();
}
