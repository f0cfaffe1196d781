// Stand-in for Mono.Android's Android.Runtime (not served by NuGet here): the binding's attributes and enums, as plain
// types, and JavaCast, which here is a plain cast since every peer is already a .NET object.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector) : this(name)
        {
        }

        public string Name { get; }
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this Java.Lang.IJavaObject instance) where TResult : class, Java.Lang.IJavaObject
        {
            return (TResult)instance;
        }
    }
}
