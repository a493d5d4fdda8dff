/*
 * Abstract base for the managers; its internal constructor keeps derivation within this assembly.
 */
namespace SolraRix.Model.Managers
{
    public abstract class Manager
    {
        internal Manager() { }
    }
}
