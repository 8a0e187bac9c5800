/*
 * Declares a void delegate that takes one untyped object, so handlers must cast it to use it.
 */
namespace IxraDex
{
    public delegate void SyncOtherForm(object obj);
}
