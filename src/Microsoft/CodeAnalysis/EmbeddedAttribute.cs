/*
 * Declares an empty sealed attribute class with a non-inlined parameterless constructor.
 */
using System;
using System.Runtime.CompilerServices;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmbeddedAttribute() { }
    }
}
