using System;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// Attempt to collect a test failed and this exception has been raised.
    /// </summary>
    public class CollectTestException:ApplicationException
    {
        private String testSetFileName;
        private TestStation testStation;

        /// <summary>
        /// Gets or sets the name of the test set file.
        /// </summary>
        /// <value>The name of the test set file.</value>
        public String TestSetFileName
        {
            get { return this.testSetFileName; }
            set { this.testSetFileName = value; }
        }

        /// <summary>
        /// Gets or sets the test station.
        /// </summary>
        /// <value>The test station.</value>
        public TestStation TestStation
        {
            get { return this.testStation; }
            set { this.testStation = value; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CollectTestException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public CollectTestException(String message)
            :
                base( message)
        {
            this.TestSetFileName = null;
            this.TestStation = null;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectTestException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="testStation">The test station.</param>
        public CollectTestException(String message,TestStation testStation)
            :
                base( message)
        {
            this.TestSetFileName = null;
            this.TestStation = testStation;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectTestException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="testSetFileName">Name of the test set file.</param>
        /// <param name="testStation">The test station.</param>
        public CollectTestException(String message,String testSetFileName, TestStation testStation)
            :
                base(message)

        {
            this.TestSetFileName = testSetFileName;
            this.TestStation = testStation;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectTestException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="testStation">The test station.</param>
        /// <param name="innerException">The inner exception.</param>
        public CollectTestException(String message,TestStation testStation, System.Exception innerException)
            :
                base( string.Format(Properties.Resources.DistributeTestException_DetailedMessage, message,innerException==null?string.Empty:innerException.Message),innerException)

        {
            this.TestSetFileName = null;
            this.TestStation = testStation;
        }
    }
}
