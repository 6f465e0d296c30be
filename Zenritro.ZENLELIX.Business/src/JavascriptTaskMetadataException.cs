/*
 * Abstract base exception whose protected constructors let only subclasses build it, bare or with
 * message and cause.
 */
using System;

namespace Zenritro.ZENLELIX.Business
{
    public abstract class JavascriptTaskMetadataException : System.Exception
    {
        protected JavascriptTaskMetadataException() { }
        protected JavascriptTaskMetadataException(string msg, Exception ex) : base(msg, ex) {}
    }
}
