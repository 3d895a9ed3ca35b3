// Stand-in for the relay simulator (Simulator): a value that a simulated block hands back to its element.
namespace Simulator
{
    /// <summary>
    /// Filled by a block while it is simulated, e.g. with the time a timer has counted, and read by the element afterwards.
    /// </summary>
    public sealed class CallbackValue<T>
    {
        public T Argument { get; set; }
    }
}
