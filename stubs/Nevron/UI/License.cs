// Stand-in for the UI and diagram suite's licence types (root namespace Nevron).
namespace Nevron
{
    /// <summary>
    /// A licence of the suite: it holds the key it is given and nothing more.
    /// </summary>
    public class NLicense
    {
        public NLicense(string key)
        {
            Key = key;
        }

        /// <summary>The key the licence was created with.</summary>
        public string Key { get; }
    }

    /// <summary>
    /// Supplies the suite's licence (implemented by the program's licence reader).
    /// </summary>
    public interface lI1ll11I11
    {
        NLicense ReadLicense();
    }
}
