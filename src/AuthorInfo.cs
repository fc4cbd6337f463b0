/*
 * An attribute, repeatable per target, attaching a message string to classes, constructors,
 * fields, methods or properties.
 */
using System;

namespace IxneTra
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor |
    AttributeTargets.Field | AttributeTargets.Method |
    AttributeTargets.Property, AllowMultiple = true)]
    public class AuthorInfo : System.Attribute
    {
        public string message;

        public AuthorInfo()
        {
        }
    }
}
