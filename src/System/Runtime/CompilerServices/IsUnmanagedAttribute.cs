/*
 * Declares an empty sealed attribute class with a non-inlined parameterless constructor.
 */
using System;

namespace System.Runtime.CompilerServices
{
    internal sealed class IsUnmanagedAttribute : Attribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IsUnmanagedAttribute() {}
    }
}
