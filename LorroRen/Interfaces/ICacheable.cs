/*
 * Contract for an object's crossing cache: invalidate it, make sure it is built, and check whether
 * it is valid.
 */
namespace LorroRen.Interfaces
{
    public interface ICacheable
    {
        void InvalidateCrossingCache();

        void EnsureCrossingCache();

        bool CacheIsValid { get; }
    }
}
