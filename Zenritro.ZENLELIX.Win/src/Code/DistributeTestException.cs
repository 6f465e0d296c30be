using System;
using System.IO;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// A structured message with all the information available about an exception that occured during faied attempt to assign one test set/one test to one station.
    /// </summary>
    public class DistributeTestException:ApplicationException
    {
        private FileInfo testSetFile;
        private TestStation testStation;

        /// <summary>
        /// Gets or sets the test set file.
        /// </summary>
        /// <value>The test set file.</value>
        public FileInfo TestSetFile
        {
            get { return this.testSetFile; }
            set { this.testSetFile = value; }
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
        /// Initializes a new instance of the <see cref="DistributeTestException" /> class.
        /// </summary>
        /// <param name="message">The message that explains why downloading the test [set] file to a <see cref="TestStation"/> has failed.</param>
        /// <param name="testSetFile">The test set file.</param>
        /// <param name="testStation">The test station.</param>
        /// <param name="innerException">The actual exception that has caused failure to assign the set.</param>
        public DistributeTestException(String message,FileInfo testSetFile,TestStation testStation,System.Exception innerException):
            base(string.Format(Properties.Resources.DistributeTestException_DetailedMessage,message,innerException==null?string.Empty:innerException.Message),innerException)
          
        {
            this.TestSetFile = testSetFile;
            this.TestStation = testStation;
                
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="DistributeTestException" /> class.
        /// </summary>
        /// <param name="message">The message that explains why downloading the test [set] file to a <see cref="TestStation"/> has failed.</param>
        /// <param name="testSetFile">The test set file.</param>
        /// <param name="testStation">The test station.</param>
        public DistributeTestException(String message, FileInfo testSetFile, TestStation testStation)
            : base (message)
        {
            this.TestSetFile = testSetFile;
            this.TestStation = testStation;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="DistributeTestException" /> class.
        /// </summary>
        /// <param name="message">The message that explains why downloading the test [set] file to a <see cref="TestStation" /> has failed.</param>
        /// <param name="testStation">The test station.</param>
        public DistributeTestException(String message, TestStation testStation)
            : base (message)
        {
            this.TestStation = testStation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DistributeTestException" /> class.
        /// </summary>
        /// <param name="message">The message that explains why downloading the test [set] file to a <see cref="TestStation"/> has failed.</param>
        /// <param name="testStation">The test station.</param>
        /// <param name="innerException">The actual exception that has caused failure to assign the set.</param>
        public  DistributeTestException(string message, TestStation testStation, Exception innerException)
            : base(string.Format(Properties.Resources.DistributeTestException_DetailedMessage, message, innerException == null ? string.Empty : innerException.Message), innerException)
        {
            this.TestStation = testStation;
        }
    }
}
