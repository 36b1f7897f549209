/*
 * Wraps an owned allocation as a sequence segment whose memory is pinned once in the constructor
 * and stays pinned until Dispose. Pin returns handles into that one pinned region, so Unpin has
 * nothing to release.
 */
using Pipelines.Sockets.Unofficial.Arenas.Internal;
using System.Buffers;
using System.Runtime.CompilerServices;

namespace Pipelines.Sockets.Unofficial.Arenas
{
    internal sealed class Block<T> : SequenceSegment<T>, IPinnedMemoryOwner<T> 
    {
        /// <summary>
        /// Gets the underlying allocation.
        /// </summary>
        public IMemoryOwner<T> Allocation { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        private MemoryHandle _pin;

        /// <summary>
        /// Take an allocation, pinned for the block's whole life.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Block(IMemoryOwner<T> allocation)
        {
            Allocation = allocation;
            Memory = allocation.Memory;
            _pin = Memory.Pin();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public unsafe MemoryHandle Pin(int elementIndex) => new MemoryHandle(Unsafe.Add<T>(_pin.Pointer, elementIndex), default, this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unpin() { }

        /// <summary>
        /// Release the underlying allocation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The pin is released before the allocation that backs it.
            _pin.Dispose();
            Allocation?.Dispose();
        }
    }
}
