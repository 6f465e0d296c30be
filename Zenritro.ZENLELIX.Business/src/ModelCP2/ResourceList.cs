using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.Utility;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Represents a list of resources belonging to a single <see cref="Zenritro.ZENLELIX.Business.ModelCP2.TestCampaignContainer">TestCampaignContainer</see>, at the same time it represents the container which is used for the serialisation into the file system.
    /// </summary>
    /// <remarks>
    /// The <see cref="ResourceList">ResourceList</see> instances can also be serialized individually by applying xml encryption.
    /// </remarks>
    /// <seealso cref="Zenritro.ZENLELIX.Business.ModelCP2.Resource">Resource</seealso>
    /// <seealso cref="Zenritro.ZENLELIX.Business.ModelCP2.TestCampaignContainer">TestCampaignContainer</seealso>
    [SerializeClassToNode]
    public class ResourceList
    {
        private static readonly string s_SearchableResourceFormat       = "<Resource ";
        private static readonly string s_SearchableResourceListFormat   = "<Resources>";
    #region Properties (7) 

        /// <summary>
        /// the header of the resource container
        /// </summary>
        public const string HeaderElement = "<ResourceList><Resources>";
        /// <summary>
        /// the footer of the resource container
        /// </summary>
        public const string FooterElement = "</Resources></ResourceList>";

        /// <summary>
        /// the list of the resources
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Resource)]
        [SerializeEncrypted(ReflectionSerializationFormat.Resource)]
        public IList<Resource> Resources
        {
            get { return _resources; }
            private set { _resources = value; }
        }

    #endregion Properties 

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceList"/> class.
        /// </summary>
        public ResourceList()
        {
            Resources = new List<Resource>();
        }

        #endregion ctor

    #region Methods (9) 

    // Indexer  ()

        /// <summary>
        /// returns the resource that has the given id
        /// </summary>
        /// <param name="id">the id of the resource that shall be returned</param>
        /// <returns>the resource that has the given id</returns>
        public Resource this[long id]
        {
            get
            {
                int indexOfResource = GetResourceIndex(id);
                if (indexOfResource >= 0)
                    return Resources[indexOfResource];
                return null;
            }
        }


    // Public  ()

        /// <summary>
        /// Gets zero based index of the Resource with the given id.
        /// </summary>
        /// <param name="id">the id of the requested resource.</param>
        /// <returns>returns -1 if the resource was not found, the zero based index of the resource otherwise</returns>
        public int GetResourceIndex(long id)
        {
            for (int i = 0; i < Resources.Count; i++)
            {
                if (Resources[i].Id == id)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// checks if the container has a resource with the given id.
        /// </summary>
        /// <param name="id">the id of the resource that shall be checked.</param>
        /// <returns>true if this <see cref="ResourceList">ResourceList</see> already has a Resource with the id, false otherwise.</returns>
        public bool ContainsId(long id)
        {
            return this[id] != null;
        }
        /// <summary>
        /// merges the content of the resource list in sourceFileName into the resource list of targetFileName
        /// </summary>
        /// <param name="sourceFileName">the fileName of the resource file that shall be added</param>
        /// <param name="targetFileName">the fileName of the resource file that shall retrieve the new resources</param>
        /// <returns>the number of resources that were added</returns>
        public static int MergeResourceListFiles(string sourceFileName, string targetFileName)
        {
            if (StringHelper.IsNullOrEmpty(sourceFileName)) { throw new ArgumentNullException("sourceFileName", "sourceFileName can not be null or empty."); }
            if (StringHelper.IsNullOrEmpty(targetFileName)) { throw new ArgumentNullException("targetFileName", "targetFileName can not be null or empty."); }

            if (!File.Exists(sourceFileName))
            {
                LogManager.WarnFormat("Source resource file with filename: {0} not found. Resources will not be merged.", sourceFileName);
                return 0;
            }

            FileStream sourceStream = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read);

            ResourceList sourceResources = ResourceList.FromFileLazy(sourceStream, null, null);//resources from the source file

            if (sourceResources == null || sourceResources.Resources.Count == 0)
            {
                sourceStream.Close();
                return 0;
            }

            FileStream targetStream;
            ResourceList targetResources;//the target list of resources is loaded
            if (File.Exists(targetFileName) )
            {
                targetStream = new FileStream(targetFileName, FileMode.Open);
                targetResources = ResourceList.FromFileLazy(targetStream, null, null) ?? new ResourceList();
            }
            else
            {
                targetStream = new FileStream(targetFileName, FileMode.Create);
                targetResources = new ResourceList();
            }

            int numAdded = 0;
            foreach (Resource resource in sourceResources.Resources)
                //if belonging to the same TestCampaignContainer all resources are valid
                if ((targetResources.Resources.Count <= 0 || targetResources.Resources[0].TestCampaignContainerId == resource.TestCampaignContainerId)
                    //resources that already exist in the target are not added again
                    && !targetResources.ContainsId(resource.Id))
                {
                    targetResources.Resources.Add(resource);
                    numAdded++;
                }

            string tempTargetFileName = Guid.NewGuid().ToString();
            string tempTargetFullName = Path.Combine(Path.GetDirectoryName(targetFileName), tempTargetFileName);
            FileStream targetStream2 = new FileStream(tempTargetFullName, FileMode.Create, FileAccess.Write);
            byte[] header = Encoding.UTF8.GetBytes(ResourceList.HeaderElement);
            targetStream2.Write(header, 0, header.Length);
            foreach (Resource resource in targetResources.Resources)
                resource.ToFileStream(targetStream2);

            byte[] footer = Encoding.UTF8.GetBytes(ResourceList.FooterElement);
            targetStream2.Write(footer, 0, footer.Length);
            sourceStream.Close();
            targetStream.Close();
            targetStream2.Close();

            File.Delete(targetFileName);
            while (File.Exists(targetFileName))
                System.Threading.Thread.Sleep(20);
            File.Move(tempTargetFullName, targetFileName);
            return numAdded;
        }

        /// <summary>
        /// Merges resource list files.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file.</param>
        /// <param name="targetDirectory">The target directory.</param>
        /// <param name="archiveSubDir">The archive sub dir.</param>
        /// <param name="zip">the archive that is to be provided with the merged file</param>
        public static void MergeResourceListFiles(string sourceFileName, string targetDirectory, string archiveSubDir, Ionic.Zip.ZipFile zip)
        {
            string resourceToZip = sourceFileName;

            string zipResourceFileName = Path.Combine(archiveSubDir, Consts.Resource30FileName);
            if (zip.ContainsEntry(zipResourceFileName))
            {
                zip.ExtractSelectedEntries(Consts.Resource30FileName, archiveSubDir, targetDirectory);

                //the common file name of the zip and the sourceFileName
                resourceToZip = Path.Combine(targetDirectory, Consts.Resource30FileName);
                MergeResourceListFiles(sourceFileName, resourceToZip);

                zip.RemoveEntry(zipResourceFileName);
            }
            zip.AddFile(resourceToZip, archiveSubDir);
        }

        /// <summary>
        /// Loads from file using xpath filtering of resources by ids.
        /// </summary>
        /// <param name="ids">the ids that shall be returned.</param>
        /// <returns>the resources with the given ids that are available in the resource file</returns>
        public static ResourceList LoadFromFileByIds(IList<long> ids, string resourcesPassword)
        {
            ResourceList returnValue = null;
            string fileName = Path.Combine(AppContext.Current.RepositoryPath, Consts.Resource30FileName);
            if (!File.Exists(fileName))
            {
                LogManager.InfoFormat("No resource file with name: {0} found. Creating new resource file.", fileName);
                returnValue = new ResourceList();
                return returnValue;
            }
            try
            {
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    string deserializationXML = FilterResourceDocumentById(reader, ids);
                    ISerializer<ResourceList> serializer = new ReflectionSerializer<ResourceList>(ReflectionSerializationFormat.Resource, true);
                    returnValue = serializer.Deserialize(deserializationXML, resourcesPassword);
                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                LogManager.ErrorFormat(ex, "Error loading resources from file: {0}. Abort and return null.", fileName);
                return null;
            }
        }


        
        /// <summary>
        /// Gets the resource file path.
        /// </summary>
        /// <value>The resource file path.</value>
        public static string ResourceFilePath { get { return Path.Combine(AppContext.Current.RepositoryPath, Consts.Resource30FileName); } }



        #region lazy initialisation of resources

        /// <summary>
        /// Loads the resources lazily: first skips all header information and then loads the resources one by one.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <param name="resourcePassword">The resource password.</param>
        /// <param name="resourceIds">The resource ids. If given only this collection of resources is read and returned</param>
        /// <returns>the deserialized resource list</returns>
        public static ResourceList FromFileLazy(FileStream fileStream, string resourcePassword, IList<long> resourceIds = null)
        {
            ResourceList returnValue = null;
            try
            {
                returnValue = LoadResources(fileStream, resourcePassword, resourceIds);
            }
            catch (Exception ex)
            {
                LogManager.ErrorFormat(ex, "Failure during loading resources from file. Message: {0}.", ex.Message);
            }
            return returnValue;
        }

        /// <summary>
        /// Loads the resources.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <param name="resourcePassword">The resource password.</param>
        /// <param name="resourceIds">The ids of the resources that shall be loaded.</param>
        /// <returns>the deserialized resourceList</returns>
        private static ResourceList LoadResources(FileStream fileStream, string resourcePassword, IList<long> resourceIds)
        {
            long pos = FileStreamOperation.FindFirst(fileStream, s_SearchableResourceListFormat);
            
            if (pos < 0)
                return null;
            //skip this element and set position to the first resource element
            fileStream.Seek(pos, SeekOrigin.Begin);
            List<long> resourcePositions = FileStreamOperation.FindAll(fileStream, s_SearchableResourceFormat);

            ResourceList returnValue = new ResourceList();
            List<Resource> allResources = new List<Resource>(); 
            foreach (long resourcePosition in resourcePositions)
            {
                Resource resource = new Resource();
                resource.FromFileStreamLazy(fileStream, resourcePosition, resourcePassword);
                allResources.Add(resource);

                //check if the resources are passed and the resource has to be loaded now
                if ((resourceIds == null) || (resourceIds.Contains(resource.Id)))
                {
                    returnValue.Resources.Add(resource);
                    LoadBytes2(resource, resourcePassword);
                }
            }
            AddMissingJSResources(returnValue, allResources, resourcePassword);

            return returnValue; 
        }

        /// <summary>
        /// Adds the missing JS resources. JS resources that are used by other resources are added to the resourceList that are not in the resource list yet (depend resources used by required resources have to be loaded), too.
        /// </summary>
        /// <param name="resourceList">The resource list.</param>
        /// <param name="resourcePassword">The resource password.</param>
        private static void AddMissingJSResources(ResourceList resourceList, List<Resource> allResources, string resourcePassword)
        {
            List<Resource> missingResources = new List<Resource>();
            foreach (Resource resource in resourceList.Resources)
            {
                if (resource.Type == ResourceType.Javascript && !string.IsNullOrEmpty(resource.Metadata))
                {
                    List<long> usedDependencies = JavascriptTaskMetadataParser.Parse(resource.Metadata).ResourceIds;
                    foreach (Resource availableResource in allResources)
                    {
                        if (usedDependencies.Contains(availableResource.Id) && !resourceList.Resources.Contains(availableResource) && !missingResources.Contains(availableResource))
                        {
                            missingResources.Add(availableResource);
                            LoadBytes2(availableResource, resourcePassword);
                        }
                    }
                }
            }
            foreach (Resource missingResource in missingResources)
                resourceList.Resources.Add(missingResource);
        }

        private static void LoadBytes2(Resource resource, string resourcesPassword)
        {
            if (resourcesPassword == null)
                return;

            if (resource.Type == ResourceType.PictureMap || resource.Type == ResourceType.Picture || resource.Type == ResourceType.Text)
                resource.LoadImageBytes();


        }

        private static string FilterResourceDocumentById(XmlReader reader, IList<long> ids)
        {
            StringBuilder returnValue = new StringBuilder();
            returnValue.Append(HeaderElement);
            reader.Read();
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element
                    && reader.Name == ResourceElementName
                    && reader.HasAttributes)
                {
                    bool isRequested = false;
                    if (reader.MoveToFirstAttribute() && reader.NodeType == XmlNodeType.Attribute
                        && reader.Name == IdAttribute
                        && ids.Contains(CommonObjectHelper.GetObjectValue<long>(reader.Value)))
                        isRequested = true;
                    else
                        while (reader.MoveToNextAttribute())
                            if (reader.NodeType == XmlNodeType.Attribute
                                && reader.Name == IdAttribute
                                && ids.Contains(CommonObjectHelper.GetObjectValue<long>(reader.Value)))
                                isRequested = true;
                    reader.MoveToElement();
                    string resourceXML = reader.ReadOuterXml();
                    if (isRequested)
                        returnValue.Append(resourceXML);
                }
                else
                    reader.Read();
            }
            returnValue.Append(FooterElement);
            return returnValue.ToString();
        }
    

        /// <summary>
        /// Loads the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="resourcesPassword">The resources password.</param>
        /// <returns>the deserialized resourceList</returns>
        private static ResourceList FromFile(string fileName, string resourcesPassword)
        {
            try
            {
                ISerializer<ResourceList> serializer = new ReflectionSerializer<ResourceList>(ReflectionSerializationFormat.Resource, true);
                string serializedResources = File.ReadAllText(fileName);
                ResourceList returnValue = serializer.Deserialize(serializedResources, resourcesPassword);
                return returnValue;
            }
            catch (Exception ex)
            {
                LogManager.ErrorFormat(ex, "Error loading resources from file: {0}. Abort and return null.", fileName);
                throw;
            }
        }

        private static readonly string ResourceElementName = "ResourceElementName";
        private static readonly string IdAttribute = "IdAttribute";

        #endregion lazy initialisation of resources

        #endregion Methods 

        #region Member (1) 

        private IList<Resource> _resources;

        #endregion Member 
    }
}
