using Pipelines.Sockets.Unofficial.Arenas.Internal;
using System;
using System.Buffers;
using System.Runtime.CompilerServices;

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
                public override void Unpin() { }
                [MethodImpl(MethodImplOptions.NoInlining)]
                protected override void Dispose(bool disposing)
                    => _unrooted?.Dispose();
            }
        }
    }
}
