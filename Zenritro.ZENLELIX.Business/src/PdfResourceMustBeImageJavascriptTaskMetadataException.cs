/*
 * Exception deriving straight from System.Exception; it holds no state beyond the base.
 */
using System;

namespace Zenritro.ZENLELIX.Business
{
    public class PdfResourceMustBeImageJavascriptTaskMetadataException : System.Exception
    {
        /// <summary>
        /// Leaves the message to the base class default.
        /// </summary>
        public PdfResourceMustBeImageJavascriptTaskMetadataException(){}

        public PdfResourceMustBeImageJavascriptTaskMetadataException(string msg, Exception ex) : base(msg, ex)
        {          
        }
    }
}
