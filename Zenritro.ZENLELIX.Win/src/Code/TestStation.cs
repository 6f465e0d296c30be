/*
 * Describes a test station as an id and a base path; only these two are written as XML attributes,
 * and every other property is ignored by the XML serializer. Repository and delivery paths are
 * built by joining the base path with folder names set through SetRADFolders, which must be called
 * before those paths are read. The Ensure methods check whether the combined folder exists, create
 * it if not, and report failure through a return value and an out exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// TestStation
    /// </summary>
    public class TestStation
    {
        /// <summary>
        /// Id
        /// </summary>
        private string id;

        /// <summary>
        /// Id
        /// </summary>
        [XmlAttribute(AttributeName="Id", DataType = "string")]
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Path
        /// </summary>
        private string path;

        /// <summary>
        /// Path
        /// </summary>
        [XmlAttribute(AttributeName = "Path", DataType = "string")]
        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }

        /// <summary>
        /// Exists PathToSharedFolder
        /// </summary>
        [XmlIgnore()]
        public bool ExistsPathToSharedFolder
        {
            get
            {
                // DirectoryInfo throws on a null or empty path, so this needs Path set first.
                DirectoryInfo di = new DirectoryInfo(this.Path);
                return di.Exists;
            }
        }

        /// <summary>
        /// RepositoryFolder
        /// </summary>
        [XmlIgnore()]
        public string RepositoryFolder
        {
            // Not serialized, so after deserialization it stays unset until SetRADFolders is
            // called.
            get;
            set;
        }

        /// <summary>
        /// PathToRepository
        /// </summary>
        [XmlIgnore()]
        public string PathToRepository
        {
            get
            {
                // Path.Combine throws when either part is null. Example: a base path C:\Tests and
                // folder Repo give C:\Tests\Repo; if the folder name is rooted, Combine returns
                // that name alone.
                return System.IO.Path.Combine(this.Path, RepositoryFolder);
            }
        }

        /// <summary>
        /// Exists PathToRepository
        /// </summary>
        [XmlIgnore()]
        public bool ExistsPathToRepository
        {
            get
            {
                DirectoryInfo di = new DirectoryInfo(this.PathToRepository);
                return di.Exists;
            }
        }

        /// <summary>
        /// DeliveryFolder
        /// </summary>
        [XmlIgnore()]
        public string DeliveryFolder
        {
            get;
            set;
        }

        /// <summary>
        /// PathToDelivery
        /// </summary>
        [XmlIgnore()]
        public string PathToDelivery
        {
            get
            {
                // Built the same way as the repository path, from the delivery folder name.
                return System.IO.Path.Combine(this.Path, DeliveryFolder);
            }
        }

        /// <summary>
        /// Exists PathToDelivery
        /// </summary>
        [XmlIgnore()]
        public bool ExistsPathToDelivery
        {
            get
            {
                DirectoryInfo di = new DirectoryInfo(this.PathToDelivery);
                return di.Exists;
            }
        }

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TestStation()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Id</param>
        /// <param name="path">Path</param>
        public TestStation(string id, string path)
        {
            this.Id = id;
            this.Path = path;
        }

        #endregion

        /// <summary>
        /// SetRADFolders
        /// </summary>
        public void SetRADFolders(string repositoryFolder, string deliveryFolder)
        {
            // Both folder names are stored only here; the derived paths are computed on each read,
            // so a later call changes them at once.
            this.RepositoryFolder = repositoryFolder;
            this.DeliveryFolder = deliveryFolder;
        }

        /// <summary>
        /// EnsurePathToRepository
        /// </summary>
        public bool EnsurePathToRepository(out Exception exception)
        {
            exception = null;

            // An existing folder returns true with the exception left null, without calling the
            // helper.
            if (this.ExistsPathToRepository)
            {
                return true;
            }

            try
            {
                FileSystemHelper.EnsureDirectory(this.PathToRepository, true);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is both logged and handed to the caller, and false tells the
                // caller not to use the folder.
                exception = ex;
                LogManager.Error("EnsurePathToRepository Fail", ex);
                return false;
            }
        }

        /// <summary>
        /// EnsurePathToDelivery
        /// </summary>
        public bool EnsurePathToDelivery(out Exception exception)
        {
            exception = null;

            // Same pattern as the repository check, applied to the delivery path.
            if (this.ExistsPathToDelivery)
            {
                return true;
            }

            try
            {
                FileSystemHelper.EnsureDirectory(this.PathToDelivery, true);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                LogManager.Error("EnsurePathToDelivery Fail", ex);
                return false;
            }
        }

    }
}
