using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Pipelines.Sockets.Unofficial.Arenas.Internal
{
    /// <summary>
    /// A sequence segment whose memory can be written.
    /// </summary>
    internal abstract class SequenceSegment<T> : ReadOnlySequenceSegment<T>
    {
        /// <summary>
        /// Gets the writable memory of this segment.
        /// </summary>
        public new Memory<T> Memory { [MethodImpl(MethodImplOptions.NoInlining)] get => MemoryMarshal.AsMemory(base.Memory); [MethodImpl(MethodImplOptions.NoInlining)] protected set => base.Memory = value; }
    }
}
