/*
 * Exception deriving straight from System.Exception, with no fields of its own.
 */
using System;

namespace Zenritro.ZENLELIX.Business
{
    public class OnlyNumbersAllowedJavascriptTaskMetadataException: System.Exception
    {
        public OnlyNumbersAllowedJavascriptTaskMetadataException(){}

     
        /// <summary>
        /// Passes message and inner exception unchanged to the base.
        /// </summary>
        public OnlyNumbersAllowedJavascriptTaskMetadataException(string msg, Exception ex) : base(msg, ex)
        {          
        }
    }
}
