/*
 * Declares a parameterless void delegate with the same signature as ControlSecondForm, but it is a
 * separate type that cannot be assigned to ControlSecondForm directly.
 */
namespace IxraDex
{
    public delegate void MainAct();
}
