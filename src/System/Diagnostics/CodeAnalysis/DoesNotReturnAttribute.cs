#if !NETFRAMEWORK
namespace System.Diagnostics.CodeAnalysis
{
    using System;

    /// <summary>
    /// The DoesNotReturnAttribute lets the compiler know that a method does not return normally,
    /// i.e. it always throws an exception or calls another method that is marked with this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class DoesNotReturnAttribute : Attribute
    {
    }
}
#endif
