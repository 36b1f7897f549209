using Pipelines.Sockets.Unofficial.Arenas.Internal;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Pipelines.Sockets.Unofficial.Arenas
{
    /// <summary>
    /// Hands out memory of unmanaged types from pooled storage, and gives it all back when disposed.
    /// </summary>
    public sealed partial class Arena
    {
        private readonly List<IDisposable> _segments = new List<IDisposable>();

        /// <summary>
        /// Allocate length elements of T, pinned until the arena is disposed if asked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Memory<T> Allocate<T>(int length, bool pinned = false) where T : unmanaged
        {
            IMemoryOwner<byte> rental = MemoryPool<byte>.Shared.Rent(length * Unsafe.SizeOf<T>());
            var segment = new MappedSegment<byte, T>(pinned ? new Block<byte>(rental) : rental);
            _segments.Add(segment);
            return segment.Memory.Slice(0, length);
        }

        /// <summary>
        /// Give back everything this arena handed out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            foreach (var segment in _segments) segment.Dispose();
            _segments.Clear();
        }
    }
}
