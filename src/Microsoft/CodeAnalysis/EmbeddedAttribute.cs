/*
 * Declares an empty sealed attribute visible only inside this assembly.
 */
using System;

#pragma warning disable CS1591
// ReSharper disable once CheckNamespace
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
#pragma warning restore CS1591
