using Pipelines.Sockets.Unofficial.Arenas.Internal;
using System.Buffers;
using System.Runtime.CompilerServices;

namespace Pipelines.Sockets.Unofficial.Arenas
{
    /// <summary>
    /// A segment of a sequence that owns one allocation and returns it when disposed.
    /// </summary>
    internal sealed class Block<T> : SequenceSegment<T>, IPinnedMemoryOwner<T> 
    {
        /// <summary>
        /// Gets the underlying allocation.
        /// </summary>
        public IMemoryOwner<T> Allocation { [MethodImpl(MethodImplOptions.NoInlining)] private set; [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// Release the underlying allocation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() => Allocation?.Dispose();        
    }
}
