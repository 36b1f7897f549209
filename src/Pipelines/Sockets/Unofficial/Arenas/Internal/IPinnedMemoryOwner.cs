using System.Buffers;

namespace Pipelines.Sockets.Unofficial.Arenas.Internal
{
    /// <summary>
    /// An owner of memory that is pinned where it lies, so pinning and unpinning go through the owner.
    /// </summary>
    internal interface IPinnedMemoryOwner<T> : IMemoryOwner<T>, IPinnable { }
}
