/*
 * Reinterprets memory owned as TFrom elements as a writable sequence segment of TTo, picking one
 * of two memory managers when the segment is built. A source that is already pinned is pinned
 * through its owner, and the returned pointer is offset by the requested element. Any other source
 * is pinned one slice at a time through its own Memory. Disposing the segment disposes the chosen
 * manager, which passes disposal on to the source owner.
 */
using Pipelines.Sockets.Unofficial.Arenas.Internal;
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Pipelines.Sockets.Unofficial.Arenas
{
    public sealed partial class Arena : IDisposable
    {
        /// <summary>
        /// Exposes memory stored as TFrom elements as a segment of TTo; both must be unmanaged so
        /// the bytes can be reinterpreted without references.
        /// </summary>
        internal sealed class MappedSegment<TFrom, TTo> : SequenceSegment<TTo>, IPinnedMemoryOwner<TTo> where TFrom : unmanaged where TTo : unmanaged
        {
            private readonly MemoryManager<TTo> _manager;

            /// <summary>
            /// View the source's memory as TTo, pinned where the source is.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public MappedSegment(IMemoryOwner<TFrom> source)
            {
                // The cast is needed because the two managers share only the MemoryManager<TTo>
                // base type. As an example with TFrom byte and TTo int, an 18-byte source becomes
                // 4 ints, since MemoryMarshal.Cast drops the trailing 2 bytes.
                _manager = source is IPinnedMemoryOwner<TFrom> pinned ? new PinnedConvertingMemoryManager(pinned) : (MemoryManager<TTo>)new ConvertingMemoryManager(source);
                // The base Memory is set once here. Later calls to GetSpan recompute the cast span
                // from the source each time.
                Memory = _manager.Memory;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MemoryHandle Pin(int elementIndex) => _manager.Pin(elementIndex);
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Unpin() => _manager.Unpin();
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose() => ((IDisposable)_manager).Dispose();

            private sealed class PinnedConvertingMemoryManager : MemoryManager<TTo>, IPinnedMemoryOwner<TTo>
            {
                /// <summary>
                /// Owner of the source allocation; unpinning and disposal are forwarded to it, so
                /// this manager holds no memory of its own.
                /// </summary>
                private readonly IPinnedMemoryOwner<TFrom> _rooted;

                [MethodImpl(MethodImplOptions.NoInlining)]
                public PinnedConvertingMemoryManager(IPinnedMemoryOwner<TFrom> rooted)
                    => _rooted = rooted;

                [MethodImpl(MethodImplOptions.NoInlining)]
                public override Span<TTo> GetSpan() => MemoryMarshal.Cast<TFrom, TTo>(_rooted.Memory.Span);
                /// <summary>
                /// The source is pinned at its start and the pointer is then moved forward by
                /// elementIndex TTo-sized steps. This manager is the handle's pinnable, so
                /// disposing the handle calls Unpin, which passes the unpin on to the source.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public override unsafe MemoryHandle Pin(int elementIndex) => new MemoryHandle(Unsafe.Add<TTo>(_rooted.Pin(0).Pointer, elementIndex), default, this);
                [MethodImpl(MethodImplOptions.NoInlining)]
                public override void Unpin() => _rooted.Unpin();
                [MethodImpl(MethodImplOptions.NoInlining)]
                protected override void Dispose(bool disposing)
                    => _rooted.Dispose();
            }
            private sealed class ConvertingMemoryManager : MemoryManager<TTo>
            {
                /// <summary>
                /// May be null; Dispose checks for that before forwarding.
                /// </summary>
                private readonly IMemoryOwner<TFrom> _unrooted;

                [MethodImpl(MethodImplOptions.NoInlining)]
                public ConvertingMemoryManager(IMemoryOwner<TFrom> unrooted)
                    => _unrooted = unrooted;

                [MethodImpl(MethodImplOptions.NoInlining)]
                public override Span<TTo> GetSpan() => MemoryMarshal.Cast<TFrom, TTo>(_unrooted.Memory.Span);
                /// <summary>
                /// The TTo index is turned into a TFrom index with integer division. With TTo int
                /// and TFrom byte, index 3 pins from byte 12.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public override MemoryHandle Pin(int elementIndex)
                    => _unrooted.Memory.Slice(elementIndex * Unsafe.SizeOf<TTo>() / Unsafe.SizeOf<TFrom>()).Pin();
                /// <summary>
                /// There is nothing to release here, because the handle from the slice's own Pin
                /// call frees its pin when it is disposed.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public override void Unpin() { }
                [MethodImpl(MethodImplOptions.NoInlining)]
                protected override void Dispose(bool disposing)
                    => _unrooted?.Dispose();
            }
        }
    }
}
