/*
 * Defines System.Runtime.CompilerServices.ExtensionAttribute, which the C# compiler uses to mark
 * extension methods.
 */
using System;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Assembly | AttributeTargets.Class)]
    public sealed class ExtensionAttribute : Attribute
    {
        
    }
}
