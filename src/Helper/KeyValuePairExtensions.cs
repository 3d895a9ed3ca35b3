namespace System.Collections.Generic
{
    /// <summary>
    /// Deconstruction of a dictionary entry into its key and value (<c>foreach (var (key, value) in dictionary)</c>),
    /// which the .NET Framework's <see cref="KeyValuePair{TKey, TValue}"/> lacks.
    /// </summary>
    internal static class KeyValuePairExtensions
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
