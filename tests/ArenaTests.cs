/*
 * Tests that arena memory, pinned or not, written through a span can be read or written through a
 * pin of a slice, that disposing the arena makes unpinned memory unusable, and that a negative
 * length is refused.
 */
using Pipelines.Sockets.Unofficial.Arenas;
using System;
using System.Runtime.CompilerServices;
using Xunit;

/// <summary>
/// Allocation through the arena, unpinned and pinned.
/// </summary>
public class ArenaTests
{
    [Fact]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public unsafe void UnpinnedMemoryIsReadThroughAPinAndGoneAfterDispose()
    {
        var arena = new Arena();
        var ints = arena.Allocate<int>(4);
        var longs = arena.Allocate<long>(3);
        for (int i = 0; i < 4; i++) ints.Span[i] = i * 10;
        longs.Span[2] = 42;
        // Slice(3) begins at the fourth int, which the loop set to 3 * 10 = 30.
        using (var handle = ints.Slice(3).Pin()) Assert.Equal(30, *(int*)handle.Pointer);
        using (var handle = longs.Slice(2).Pin()) Assert.Equal(42L, *(long*)handle.Pointer);
        arena.Dispose();
        // After Dispose, even reading the span's length is expected to throw
        // ObjectDisposedException.
        Assert.Throws<ObjectDisposedException>(() => ints.Span.Length);
    }

    [Fact]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public unsafe void PinnedMemoryIsWrittenThroughAPinAndRefusesANegativeLength()
    {
        using (var arena = new Arena())
        {
            var doubles = arena.Allocate<double>(3, pinned: true);
            using (var handle = doubles.Slice(1).Pin()) *(double*)handle.Pointer = 2.5;
            Assert.Equal(2.5, doubles.Span[1]);
            // Length -1 becomes a request for -1 * 4 = -4 bytes in Allocate.
            Assert.Throws<ArgumentOutOfRangeException>(() => arena.Allocate<int>(-1, pinned: true));
        }
    }
}
