/*
 * Moves test set files between a central machine and a list of test stations, and records each
 * outcome as log text and counters. Distribution goes through every station, checks its repository
 * and delivery folders, deletes the files at the top level of the repository, and then puts each
 * entry of Files into a subfolder named after its campaign id. Collection checks the admin
 * station's delivery folder, then copies the files found under each station's delivery subfolders
 * into a per-station folder beneath it, and skips files already there. Failures wrapped as
 * DistributeTestException or CollectTestException are caught at file or station level, appended to
 * LogBuilder and counted, so the rest of the run goes on. The constructors call SetRADFolders, so
 * TestStations must be non-null when a constructor with stations runs.
 */
namespace Zenritro.ZENLELIX.Win.Code
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using Zenritro.ZENLELIX.Business.Service.TestSetManager;
    using Zenritro.ZENLELIX.Win.Code.TestLoader;
    using Zenritro.ZENLELIX.Win.Properties;

    /// <summary>
    /// Implementa la logica de desde donde y hacia donde se distribuyen y recogen, respectivamente, los T/S
    /// </summary>
    public class ProxyClient : IProxyClient
    {
        /// <summary>
        /// Field initializers run before any constructor body, so the manager exists before any
        /// method is called; DistributeFile uses it only for campaign info files, reading the info
        /// from the source and writing it to the destination path.
        /// </summary>
        private readonly ITestSetManager _testSetManager = TestSetManagerFactory.Factory().CreateTestSetManager();

        /// <summary>
        /// Pattern for campaign info file names at the Delivery naming location; DistributeFile
        /// tests each source's full path against it to choose between rewriting through the test
        /// set manager and a plain byte copy.
        /// </summary>
        private readonly Regex _regex = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Delivery).CampaignInfoFileNameRegex;

        /// <summary>
        /// Gets or sets lista de archivos T/S con sus respectivos identificadores de Campaña a distribuir
        /// </summary>
        public IDictionary<FileInfo, long> Files { get; set; }

        /// <summary>
        /// Gets or sets lista de estaciones de prueba disponibles
        /// </summary>
        public IList<TestStation> TestStations { get; set; }

        /// <summary>
        /// Gets or sets estación de prueba donde están los T/S a recoger
        /// </summary>
        public TestStation AdminStation { get; set; }

        /// <summary>
        /// Gets or sets lista de archivos T/S que ya exíisten en la carpeta seleccionada
        /// </summary>
        public Dictionary<string, int> ConflictedFiles { get; set; }

        /// <summary>
        /// Gets or sets texto para escribir en el log
        /// </summary>
        public StringBuilder LogBuilder { get; set; }

        /// <summary>
        /// Gets texto del log
        /// </summary>
        public string LogText
        {
            get
            {
                // Built on each read from LogBuilder; every log method appends with AppendLine, so
                // the text holds one entry per line.
                return this.LogBuilder.ToString();
            }
        }

        /// <summary>
        /// Gets or sets numero de archivos copiados correctamente
        /// </summary>
        public int NumberOfCopiedFiles { get; set; }

        /// <summary>
        /// Gets or sets numero de archivos que estaban en el repositorio
        /// </summary>
        public int NumberOfExistingFiles { get; set; }

        /// <summary>
        /// Gets or sets numero de archivos con problemas
        /// </summary>
        public int NumberOfProblemFiles { get; set; }

        /// <summary>
        /// Gets or sets numero de otros errores
        /// </summary>
        public int NumberOfOtherErrors { get; set; }

        /// <summary>
        /// Gets DistributeLabelMessage
        /// </summary>
        public string DistributeLabelMessage
        {
            get
            {
                // Reads the counters at the moment of the get, so it reflects a run only after
                // DistributeFiles returns; placeholder 0 is the copied count and 1 is the problem
                // count.
                return string.Format(Resources.DistributeLabelMessage, this.NumberOfCopiedFiles, this.NumberOfProblemFiles);
            }
        }

        /// <summary>
        /// Gets CollectLabelMessage
        /// </summary>
        public string CollectLabelMessage
        {
            get
            {
                // Placeholders are 0 copied, 1 existing, 2 problems and 3 other errors;
                // distribution and collection share these counters, so an instance used for both
                // would mix their totals.
                return string.Format(Resources.CollectLabelMessage, this.NumberOfCopiedFiles, this.NumberOfExistingFiles, this.NumberOfProblemFiles, this.NumberOfOtherErrors);
            }
        }

        /// <summary>
        /// Inicialización
        /// </summary>
        public ProxyClient()
        {
            // The counters start at zero here and no method below resets them, so a second call to
            // DistributeFiles or CollectFiles on the same instance adds to the earlier totals.
            this.LogBuilder = new StringBuilder();
            this.NumberOfCopiedFiles = 0;
            this.NumberOfExistingFiles = 0;
            this.NumberOfProblemFiles = 0;
            this.NumberOfOtherErrors = 0;
        }

        /// <summary>
        /// Inicialización
        /// </summary>
        /// <param name="files">Files to distribute (ready for run)</param>
        /// <param name="testStations">TestStations nodes</param>
        /// <param name="repositoryFolder">Repository folder name</param>
        /// <param name="deliveryFolder">Delivery folder name</param>
        public ProxyClient(IDictionary<FileInfo, long> files, IList<TestStation> testStations, string repositoryFolder, string deliveryFolder)
            : this()
        {
            // This constructor leaves AdminStation unset, so CollectFiles on such an instance logs
            // AdminStationNotDefine unless the property is assigned later.
            this.Files = files;
            this.TestStations = testStations;
            // Gives every station the same repository and delivery folder names; the foreach in
            // SetRADFolders throws if testStations is null.
            this.SetRADFolders(repositoryFolder, deliveryFolder);
        }

        /// <summary>
        /// Inicialización
        /// </summary>
        /// <param name="testStations">TestStations nodes</param>
        /// <param name="repositoryFolder">Repository folder name</param>
        /// <param name="deliveryFolder">Delivery folder name</param>
        public ProxyClient(IList<TestStation> testStations, string repositoryFolder, string deliveryFolder)
            : this()
        {
            this.TestStations = testStations;
            this.SetRADFolders(repositoryFolder, deliveryFolder);
            // The admin station stands for the local machine: an empty Id and the application
            // path, and collection writes into its delivery folder.
            this.AdminStation = new TestStation(string.Empty, Zenritro.ZENLELIX.Business.AppContext.Current.ApplicationPath);
            // Gets the same folder names as the stations, set separately because SetRADFolders
            // only walks TestStations.
            this.AdminStation.SetRADFolders(repositoryFolder, deliveryFolder);
        }

        /// <summary>
        /// Deletes only the files directly inside the folder, so subfolders such as the campaign
        /// folders and their contents stay. A missing folder returns silently because there is
        /// nothing to empty. Any other exception from GetFiles or Delete goes to the caller, and
        /// DistributeFiles maps it to a station-level error.
        /// </summary>
        private void VaciarCarpeta(string carpeta)
        {
            string[] foundfiles = null;
            try
            {
                // Null, empty or badly formed paths and access problems raise here and reach the
                // catch blocks around the call in DistributeFiles.
                foundfiles = Directory.GetFiles(carpeta);
            }
            catch (DirectoryNotFoundException)
            {
                return;
            }

            // FileInfo.Delete throws UnauthorizedAccessException on a read-only file, which ends
            // the loop and leaves the later files in place.
            foreach (string s in foundfiles)
            {
                FileInfo info = new System.IO.FileInfo(s);
                info.Delete();
            }
        }

        /// <summary>
        /// Distribuye los T/S desde la carpeta seleccionada hacia las estaciones de pruebas
        /// </summary>
        public void DistributeFiles()
        {
            // For each station the steps run in order: check and empty the repository, check the
            // delivery folder, then send every file. An error before the file loop skips all files
            // for that station and counts as one problem, while file errors count one per file.
            // Example: 3 files, 2 stations, second station's repository unreachable: copied 3,
            // problems 1.
            foreach (TestStation testStation in this.TestStations)
            {
                try
                {
                    Exception exc = null;
                    try
                    {
                        // EnsurePathToRepository reports failure through its return value and
                        // passes the cause out through exc, which becomes the inner exception.
                        if (!testStation.EnsurePathToRepository(out exc))
                        {
                            throw new DistributeTestException(Resources.RepositoryNotExist, testStation, exc);
                        }

                        // Emptied before any copy, so top-level files from an earlier distribution
                        // do not remain next to the new campaign folders.
                        this.VaciarCarpeta(testStation.PathToRepository);
                    }
                    catch (ArgumentNullException argumentException)
                    {
                        // Caught before ArgumentException, its base class, so a missing path gets
                        // its own message instead of the illegal-character one.
                        throw new DistributeTestException(Resources.RepositoryNotDefined, testStation, argumentException);
                    }
                    catch (System.Security.SecurityException securityException)
                    {
                        // Security and unauthorized-access failures share one message.
                        throw new DistributeTestException(Resources.UserNotAccess, testStation, securityException);
                    }
                    catch (UnauthorizedAccessException unauthorizedAccessException)
                    {
                        throw new DistributeTestException(Resources.UserNotAccess, testStation, unauthorizedAccessException);
                    }
                    catch (ArgumentException argumentExcepcion)
                    {
                        throw new DistributeTestException(Resources.IlegalChar, testStation, argumentExcepcion);
                    }
                    catch (PathTooLongException pathtooLongException)
                    {
                        throw new DistributeTestException(Resources.TooLongPath, testStation, pathtooLongException);
                    }
                    catch (Exception exception)
                    {
                        // Anything not matched above becomes DistributionError with the original
                        // kept as inner exception, so the outer handler only has to catch
                        // DistributeTestException.
                        throw new DistributeTestException(Resources.DistributionError, testStation, exception);
                    }

                    try
                    {
                        // The delivery folder is only checked here; distribution writes nothing
                        // into it, and CollectFilesFromDelivery later reads from it.
                        Exception deliveryfolder = null;
                        if (!testStation.EnsurePathToDelivery(out deliveryfolder))
                        {
                            throw new CollectTestException(Resources.DeliveryFolderNotExist, testStation, deliveryfolder);
                        }
                    }
                    catch (ArgumentNullException argumentException)
                    {
                        // Same mapping as for the repository, but with the delivery-folder
                        // messages; ArgumentNullException again comes before ArgumentException.
                        throw new DistributeTestException(Resources.DeliveryFolderNotDefine, testStation, argumentException);
                    }
                    catch (System.Security.SecurityException securityException)
                    {
                        throw new DistributeTestException(Resources.UserNotAccessDeliveryFolder, testStation, securityException);
                    }
                    catch (UnauthorizedAccessException unauthorizedAccessException)
                    {
                        throw new DistributeTestException(Resources.UserNotAccessDeliveryFolder, testStation, unauthorizedAccessException);
                    }
                    catch (ArgumentException argumentExcepcion)
                    {
                        throw new DistributeTestException(Resources.IlegalCharDeliveryFolder, testStation, argumentExcepcion);
                    }
                    catch (PathTooLongException pathtooLongException)
                    {
                        throw new DistributeTestException(Resources.TooLongPathDeliveryFolder, testStation, pathtooLongException);
                    }
                    catch (Exception exception)
                    {
                        throw new DistributeTestException(Resources.DistributionError, testStation, exception);
                    }

                    // Every file in Files goes to the current station; the value is the campaign
                    // id that DistributeFile uses as the subfolder name.
                    foreach (KeyValuePair<FileInfo, long> pTestSetFile in this.Files)
                    {
                        try
                        {
                            // The success line and counter run only after DistributeFile returns
                            // without throwing, so a file counts as copied only when placed
                            // completely.
                            this.DistributeFile(pTestSetFile.Key, pTestSetFile.Value, testStation);
                            this.LogDistributeTestsMessage(pTestSetFile.Key, pTestSetFile.Value, testStation);
                            this.NumberOfCopiedFiles += 1;
                        }
                        catch (DistributeTestException distributeException)
                        {
                            // The exception carries the file and station, so the log line names
                            // both, and the loop moves on to the next file.
                            this.LogDistributeTestsError(distributeException.Message, distributeException.TestSetFile, distributeException.TestStation);
                            this.NumberOfProblemFiles += 1;
                        }
                    }
                }
                catch (DistributeTestException distributeException)
                {
                    // Station-level failure: logged once and counted as one problem, however many
                    // files of Files were skipped for this station.
                    this.LogDistributeTestsError(distributeException.Message, distributeException.TestSetFile, distributeException.TestStation);
                    this.NumberOfProblemFiles += 1;
                }
            }
        }

        /// <summary>
        /// Recoge los T/S desde todas las estaciones de prueba y los coloca en la carpeta seleccionada
        /// </summary>
        public void CollectFiles()
        {
            // The admin station is checked first. A failure there stops the whole collection and
            // counts as one other error. After that each station is processed independently.
            try
            {
                // Only the three-argument constructor or the property setter fills AdminStation.
                if (this.AdminStation == null)
                {
                    throw new CollectTestException(Resources.AdminStationNotDefine);
                }

                try
                {
                    // The admin delivery folder is only tested for existence, never created,
                    // unlike the per-station folder beneath it that CollectFilesFromDelivery
                    // creates.
                    if (!this.AdminStation.ExistsPathToDelivery)
                    {
                        throw new CollectTestException(Resources.AdminDeliveryFolderNotExist);
                    }
                }
                    catch (ArgumentNullException)
                {
                    // These admin-level exceptions are built without a station, so the log line
                    // carries the message alone or whatever LogCollectTestsError makes of the
                    // missing parts.
                    throw new CollectTestException(Resources.AdminDeliveryPathNotExist);
                }
                catch (System.Security.SecurityException)
                {
                    throw new CollectTestException(Resources.UserNotAccessAdminStation);
                }
                catch (ArgumentException)
                {
                    throw new CollectTestException(Resources.IlegalCharAdminStation);
                }
                catch (PathTooLongException)
                {
                    throw new CollectTestException(Resources.TooLongPathAdminStation);
                }
                catch (Exception exception)
                {
                    // Catch-all for the admin check, keeping the original as inner exception with
                    // no station.
                    throw new CollectTestException(Resources.CollectTestError, null, exception);
                }

                // A failure for one station is logged, counted once under NumberOfOtherErrors, and
                // the loop continues with the next station; per-file copy errors are counted as
                // problems inside CollectFilesFromDelivery itself.
                foreach (TestStation testStation in this.TestStations)
                {
                    try
                    {
                        this.CollectFilesFromDelivery(testStation);
                    }
                    catch (CollectTestException collectException)
                    {
                        this.LogCollectTestsError(collectException.Message, collectException.TestSetFileName, collectException.TestStation);
                        this.NumberOfOtherErrors += 1;
                    }
                }
            }
            catch (CollectTestException collectException)
            {
                this.LogCollectTestsError(collectException.Message, collectException.TestSetFileName, collectException.TestStation);
                this.NumberOfOtherErrors += 1;
            }
        }

        /// <summary>
        /// Distribuye un T/S desde la carpeta seleccionada hacia una estación de prueba específica
        /// </summary>
        /// <param name="fileInfo">T/S a distribuir</param>
        /// <param name="testCampaignContainerId">Identificador de Campaña al que pertenece el T/S</param>
        /// <param name="testStation">Estación de destino</param>
        protected void DistributeFile(FileInfo fileInfo, long testCampaignContainerId, TestStation testStation)
        {
            // The source is checked for each station, because Files is walked once per station; a
            // missing source on 2 stations yields 2 problems for the same file.
            if (!fileInfo.Exists)
            {
                throw new DistributeTestException(Resources.SourceFileNotExist, fileInfo, testStation);
            }

            if (testStation == null)
            {
                throw new DistributeTestException(Resources.TestStationNotDefined, fileInfo, testStation);
            }

            try
            {
                // The shared folder must exist even though the file itself is written under
                // PathToRepository.
                if (!testStation.ExistsPathToSharedFolder)
                {
                    throw new DistributeTestException(Resources.SharedFolderNotExist, fileInfo, testStation);
                }
            }
            catch (ArgumentNullException argumentException)
            {
                // Maps each failure of the existence test to a shared-folder message, with
                // ArgumentNullException caught before its base ArgumentException.
                throw new DistributeTestException(Resources.SharedFolderNotDefined, fileInfo, testStation, argumentException);
            }
            catch (System.Security.SecurityException securityException)
            {
                throw new DistributeTestException(Resources.UserNotAccessToSharedFolder, fileInfo, testStation, securityException);
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                throw new DistributeTestException(Resources.UserNotAccessToSharedFolder, fileInfo, testStation, unauthorizedAccessException);
            }
            catch (ArgumentException argumentException)
            {
                throw new DistributeTestException(Resources.SharedFolderIlegalChar, fileInfo, testStation, argumentException);
            }
            catch (PathTooLongException pathtooLongException)
            {
                throw new DistributeTestException(Resources.TooLongPathSharedFolder, fileInfo, testStation, pathtooLongException);
            }
            catch (Exception exception)
            {
                throw new DistributeTestException(Resources.DistributionError, fileInfo, testStation, exception);
            }

            DirectoryInfo directoryInfo;
            try
            {
                // Creates the repository when missing, which covers calls to this protected method
                // where the repository was not ensured and emptied first.
                if (!testStation.ExistsPathToRepository)
                {
                    directoryInfo = new DirectoryInfo(testStation.PathToRepository);
                    try
                    {
                        directoryInfo.Create();
                    }
                    catch (IOException)
                    {
                        // Only an IOException from Create is mapped here; path and permission
                        // failures raised while testing the folder are handled by the outer catch
                        // blocks.
                        throw new DistributeTestException(Resources.RepositoryFolderTSError, fileInfo, testStation);
                    }
                }
            }
            catch (ArgumentNullException argumentException)
            {
                throw new DistributeTestException(Resources.PathRepositoryTSNotDefined, fileInfo, testStation, argumentException);
            }
            catch (System.Security.SecurityException securityException)
            {
                throw new DistributeTestException(Resources.UserNotAccessTS, fileInfo, testStation, securityException);
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                throw new DistributeTestException(Resources.UserNotAccessTS, fileInfo, testStation, unauthorizedAccessException);
            }
            catch (ArgumentException argumentException)
            {
                throw new DistributeTestException(Resources.RepositoryPathTSIlegalChar, fileInfo, testStation, argumentException);
            }
            catch (PathTooLongException pathtooLongException)
            {
                throw new DistributeTestException(Resources.RepositoryPathTSTooLong, fileInfo, testStation, pathtooLongException);
            }
            catch (Exception exception)
            {
                throw new DistributeTestException(Resources.DistributionError, fileInfo, testStation, exception);
            }

            string newTestSetFilePath = string.Empty;
            string campaignFolderPath;
            try
            {
                // Example: PathToRepository "C:\Repo", id 42, file "a.ts" gives folder
                // "C:\Repo\42" and target "C:\Repo\42\a.ts"; InvariantCulture keeps the id's text
                // the same on every machine culture.
                campaignFolderPath = Path.Combine(testStation.PathToRepository, testCampaignContainerId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                newTestSetFilePath = Path.Combine(campaignFolderPath, fileInfo.Name);
            }
            catch (ArgumentNullException argumentException)
            {
                throw new DistributeTestException(Resources.PathToFileNotExist, fileInfo, testStation, argumentException);
            }
            catch (ArgumentException argumentException)
            {
                throw new DistributeTestException(Resources.PathToFileIlegalChar, fileInfo, testStation, argumentException);
            }
            catch (Exception exception)
            {
                throw new DistributeTestException(Resources.DistributionError, fileInfo, testStation, exception);
            }

            try
            {
                DirectoryInfo campaignDirectoryInfo = new DirectoryInfo(campaignFolderPath);
                // Create does nothing when the folder already exists, so all files of one campaign
                // share one folder. Only IOException is mapped here, so other exceptions from
                // Create leave this method unwrapped.
                campaignDirectoryInfo.Create();
            }
            catch (IOException)
            {
                throw new DistributeTestException(Resources.RepositoryFolderTSError, fileInfo, testStation);
            }

            try
            {
                // A matching source is a campaign info file: the manager reads its info and writes
                // it into the target path, instead of copying the bytes.
                if (this._regex.IsMatch(fileInfo.FullName))
                {
                    TestCampaignContainerInfo newTestCampaignContainerInfo = this._testSetManager.GetTestCampaignContainerInfoFromArbitraryFile(fileInfo.FullName);
                    this._testSetManager.CreateOrUpdateTestCampaignContainerInfoIntoArbitraryFile(newTestCampaignContainerInfo, newTestSetFilePath);
                }
                else
                {
                    // Overwrite is true, so a file of the same name already in the campaign folder
                    // is replaced without error.
                    File.Copy(fileInfo.FullName, newTestSetFilePath, true);
                }
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                // The mapping below depends on order: DirectoryNotFoundException,
                // FileNotFoundException and PathTooLongException derive from IOException and must
                // come before it, and ArgumentNullException before ArgumentException.
                throw new DistributeTestException(Resources.UserNotPermission, fileInfo, testStation, unauthorizedAccessException);
            }
            catch (ArgumentNullException argumentNullException)
            {
                throw new DistributeTestException(Resources.PathToSFNotValid, fileInfo, testStation, argumentNullException);
            }
            catch (ArgumentException argumentException)
            {
                throw new DistributeTestException(Resources.PathToFileNotExist, fileInfo, testStation, argumentException);
            }
            catch (PathTooLongException pathtooLongException)
            {
                throw new DistributeTestException(Resources.PathToSFTooLong, fileInfo, testStation, pathtooLongException);
            }
            catch (DirectoryNotFoundException directorynotfoundException)
            {
                throw new DistributeTestException(Properties.Resources.PathToSFNotValid, fileInfo, testStation, directorynotfoundException);
            }
            catch (FileNotFoundException filenotfoundException)
            {
                throw new DistributeTestException(Resources.PathToSFNotValid, fileInfo, testStation, filenotfoundException);
            }
            catch (IOException ioException)
            {
                // Any remaining I/O error, such as a locked or read-only target, gets the
                // read-only message.
                throw new DistributeTestException(Resources.SFOnlyRead, fileInfo, testStation, ioException);
            }
            catch (NotSupportedException notSupportedException)
            {
                throw new DistributeTestException(Resources.SFBadFormat, fileInfo, testStation, notSupportedException);
            }
            catch (Exception exception)
            {
                // Catch-all so that DistributeFiles only ever has to catch DistributeTestException
                // from this call for the cases wrapped above.
                throw new DistributeTestException(Resources.DistributionError, fileInfo, testStation, exception);
            }
        }

        /// <summary>
        /// Recoge todos los T/S desde la carpeta de retorno de una estación de prueba específica
        /// </summary>
        /// <param name="testStation">Estación de destino</param>
        protected void CollectFilesFromDelivery(TestStation testStation)
        {
            // Checks the station's shared and delivery folders, builds a folder named after the
            // station Id under the admin delivery folder, and copies each file found under the
            // station's delivery subfolders to the same relative path there, skipping files that
            // already exist. Per-file copy errors are logged and counted here; folder-level errors
            // are thrown to CollectFiles.
            if (testStation == null)
            {
                throw new CollectTestException(Resources.TestStationNotDefined, testStation);
            }

            try
            {
                // SecurityException is mapped here but UnauthorizedAccessException is not, so it
                // reaches CollectFiles unwrapped if the property raises it.
                if (!testStation.ExistsPathToSharedFolder)
                {
                    throw new CollectTestException(Resources.SharedFolderNotExist, testStation);
                }
            }
            catch (ArgumentNullException argumentException)
            {
                throw new CollectTestException(Resources.SharedFolderNotDefined, testStation, argumentException);
            }
            catch (System.Security.SecurityException securityException)
            {
                throw new CollectTestException(Resources.UserNotAccessToSharedFolder, testStation, securityException);
            }
            catch (ArgumentException argumentException)
            {
                throw new CollectTestException(Resources.SharedFolderIlegalChar, testStation, argumentException);
            }
            catch (PathTooLongException pathtooLongException)
            {
                throw new CollectTestException(Resources.TooLongPathSharedFolder, testStation, pathtooLongException);
            }

            try
            {
                // The delivery folder is where this method reads files from, so a missing one
                // stops collection for this station only.
                if (!testStation.ExistsPathToDelivery)
                {
                    throw new CollectTestException(Resources.DeliveryFolderDontExist, testStation);
                }
            }
            catch (ArgumentNullException argumentException)
            {
                throw new CollectTestException(Resources.PathToDeliveryFolderTS, testStation, argumentException);
            }
            catch (System.Security.SecurityException securityException)
            {
                throw new CollectTestException(Resources.UserNotAccessDeliveryTS, testStation, securityException);
            }
            catch (ArgumentException argumentException)
            {
                throw new CollectTestException(Resources.DeliveryIlegalCharTS, testStation, argumentException);
            }
            catch (PathTooLongException pathtooLongException)
            {
                throw new CollectTestException(Resources.DeliveryTooLongTS, testStation, pathtooLongException);
            }
            catch (Exception exception)
            {
                throw new CollectTestException(Resources.CollectTestError, testStation, exception);
            }

            // The DirectoryInfo constructor does not touch the disk; the folder is first read by
            // GetDirectories below.
            DirectoryInfo testStationDeliveryFolder = new DirectoryInfo(testStation.PathToDelivery);

            string adminDeliveryFolderPath = string.Empty;
            try
            {
                // Example: admin delivery "C:\App\Delivery" and station Id "TS01" give
                // "C:\App\Delivery\TS01", which keeps files of different stations apart even when
                // their relative paths match.
                adminDeliveryFolderPath = Path.Combine(this.AdminStation.PathToDelivery, testStation.Id);
            }
            catch (ArgumentNullException argumentException)
            {
                throw new CollectTestException(Resources.AdminDeliveryPathNotExist, testStation, argumentException);
            }
            catch (ArgumentException argumentException)
            {
                throw new CollectTestException(Resources.IlegalCharAdminStation, testStation, argumentException);
            }
            catch (Exception exception)
            {
                throw new CollectTestException(Resources.CollectTestError, testStation, exception);
            }

            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(adminDeliveryFolderPath);
                // The station folder is created once and reused on later runs, so files collected
                // before are still there and are detected as existing.
                if (!directoryInfo.Exists)
                {
                    try
                    {
                        directoryInfo.Create();
                    }
                    catch (IOException ioException)
                    {
                        throw new CollectTestException(Resources.SubFolderError, testStation, ioException);
                    }
                }

                // Only files inside subfolders of the station's delivery folder are visited; files
                // lying directly in that folder are not enumerated by these loops.
                foreach (DirectoryInfo subDir in testStationDeliveryFolder.GetDirectories("*", SearchOption.AllDirectories))
                {
                    foreach (FileInfo testStationRepositoryFile in subDir.GetFiles("*", SearchOption.AllDirectories))
                    {
                        bool existFile;
                        // The target keeps the file's path relative to the station's delivery
                        // folder; existFile tells whether that target is already taken.
                        string adminDeliveryFilePath = this.CreateUniqueDeliveryFilePath(directoryInfo.FullName, testStationDeliveryFolder, testStationRepositoryFile.FullName, testStation, out existFile);

                        if (!existFile)
                        {
                            try
                            {
                                try
                                {
                                    // CreateDirectory builds every missing intermediate folder for
                                    // nested relative paths and does nothing when they exist.
                                    Directory.CreateDirectory(Path.GetDirectoryName(adminDeliveryFilePath));
                                    // Overwrite is false, so an existing file is never replaced; a
                                    // file that appears at the target after the check raises
                                    // IOException and gets the SFOnlyForRead message.
                                    File.Copy(testStationRepositoryFile.FullName, adminDeliveryFilePath, false);
                                    // The success text is a fixed literal rather than a resource
                                    // string.
                                    this.LogCollectTestsMessage("Recolectado", testStationRepositoryFile, testStation);
                                    this.NumberOfCopiedFiles += 1;
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    // Each copy failure is rethrown with the file name so the
                                    // catch just below can log it against that file.
                                    throw new CollectTestException(Resources.UserDontCopyPermission, testStationRepositoryFile.Name, testStation);
                                }
                                catch (ArgumentNullException)
                                {
                                    throw new CollectTestException(Resources.PathToSFNotValid, testStationRepositoryFile.Name, testStation);
                                }
                                catch (ArgumentException)
                                {
                                    throw new CollectTestException(Resources.PathToSFNotValid, testStationRepositoryFile.Name, testStation);
                                }
                                catch (PathTooLongException)
                                {
                                    throw new CollectTestException(Resources.PathToSFTooLong, testStationRepositoryFile.Name, testStation);
                                }
                                catch (DirectoryNotFoundException)
                                {
                                    throw new CollectTestException(Resources.PathToSFNotValid, testStationRepositoryFile.Name, testStation);
                                }
                                catch (FileNotFoundException)
                                {
                                    throw new CollectTestException(Resources.PathToSFNotValid, testStationRepositoryFile.Name, testStation);
                                }
                                catch (IOException)
                                {
                                    throw new CollectTestException(Resources.SFOnlyForRead, testStationRepositoryFile.Name, testStation);
                                }
                                catch (NotSupportedException)
                                {
                                    throw new CollectTestException(Resources.SFBadFormat, testStationRepositoryFile.Name, testStation);
                                }
                            }
                            catch (CollectTestException collectException)
                            {
                                // A failed file is logged with its name and counted as a problem,
                                // and the loop goes on with the next file.
                                this.LogCollectTestsError(collectException.Message, collectException.TestSetFileName, collectException.TestStation);
                                this.NumberOfProblemFiles += 1;
                            }
                        }
                        else
                        {
                            // Already collected: not copied and counted as existing. Example: a
                            // second run over unchanged station files counts all of them as
                            // existing and 0 as copied.
                            this.LogCollectTestsMessage(Resources.FileExist, testStationRepositoryFile, testStation);
                            this.NumberOfExistingFiles += 1;
                        }
                    }
                }
            }
            catch (ArgumentNullException argumentException)
            {
                // Errors while creating the station folder or enumerating the delivery tree end
                // this station; CollectFiles counts them as one other error.
                throw new CollectTestException(Resources.PathToSubfolderNotDefined, testStation, argumentException);
            }
            catch (System.Security.SecurityException securityException)
            {
                throw new CollectTestException(Resources.UserNotPermissionToSubfolder, testStation, securityException);
            }
            catch (ArgumentException argumentException)
            {
                throw new CollectTestException(Resources.PathToSubfolder, testStation, argumentException);
            }
            catch (PathTooLongException pathtooLongException)
            {
                throw new CollectTestException(Resources.PathToSubfolderTooLong, testStation, pathtooLongException);
            }
            catch (DirectoryNotFoundException directorynotfoundException)
            {
                throw new CollectTestException(Resources.PathToSubfolderNotValid, testStation, directorynotfoundException);
            }
            catch (Exception exception)
            {
                throw new CollectTestException(Resources.CollectTestError, testStation, exception);
            }
        }

        /// <summary>
        /// Crea un Path Único para un T/S que será copiado, en caso de que el archivo pase a nombrarse
        /// igual que como se nombró originalmente no se le añade ningún sufijo
        /// </summary>
        /// <param name="adminDeliveryFolderPath">Ruta a la Carpeta de Retorno</param>
        /// <param name="testStationDeliveryFolder">Carpeta de Retorno de la Estación de Prueba</param>
        /// <param name="testStationRepositoryFileName">Ruta del Archivo T/S</param>
        /// <param name="testStation">Estación de Prueba</param>
        /// <param name="fileExists">true si un archivo igual ya existe y no va a ser copiado, false si va a ser copiado</param>
        /// <returns>Path para el T/S</returns>
        protected string CreateUniqueDeliveryFilePath(string adminDeliveryFolderPath, DirectoryInfo testStationDeliveryFolder, string testStationRepositoryFileName, TestStation testStation, out bool fileExists)
        {
            // Maps a station file to its path under the admin station folder by cutting the
            // station's delivery folder prefix off its full path and joining the rest to
            // adminDeliveryFolderPath; no suffix or new name is ever added. fileExists is set when
            // a file already sits at that path, and the path is returned in both cases.
            string newAdminDeliveryFilePath = string.Empty;
            fileExists = false;

            string subFolder;
            try
            {
                // Example: delivery "D:\Del", file "D:\Del\42\a.ts": Substring gives "\42\a.ts",
                // trimmed to "42\a.ts". The trim is needed because Path.Combine returns its second
                // argument alone when it starts with a separator.
                subFolder = testStationRepositoryFileName.Substring(testStationDeliveryFolder.FullName.Length).TrimStart('\\', '/');
                newAdminDeliveryFilePath = Path.Combine(adminDeliveryFolderPath, subFolder);
            }
            catch (ArgumentNullException)
            {
                throw new CollectTestException(Resources.PathToFileNotExist, testStation);
            }
            catch (ArgumentException)
            {
                // Also catches ArgumentOutOfRangeException from Substring, which derives from
                // ArgumentException, for a file path shorter than the delivery folder path.
                throw new CollectTestException(Resources.PathToFileIlegalChar, testStation);
            }

            FileInfo newAdminDeliveryFile;
            try
            {
                // The FileInfo constructor validates the path format and throws for bad input;
                // Exists itself returns false on access errors rather than throwing.
                newAdminDeliveryFile = new FileInfo(newAdminDeliveryFilePath);
                if (newAdminDeliveryFile.Exists)
                {
                    fileExists = true;
                }
            }
            catch (ArgumentNullException)
            {
                throw new CollectTestException(Resources.SFNotDefined, testStation);
            }
            catch (System.Security.SecurityException)
            {
                throw new CollectTestException(Resources.UserNotPermission, testStation);
            }
            catch (ArgumentException)
            {
                throw new CollectTestException(Resources.EmptyName, testStation);
            }
            catch (UnauthorizedAccessException)
            {
                throw new CollectTestException(Resources.AccessDenied, testStation);
            }
            catch (PathTooLongException)
            {
                throw new CollectTestException(Resources.PathToSFTooLong, testStation);
            }
            catch (NotSupportedException)
            {
                throw new CollectTestException(Resources.WrongSourceFileName, testStation);
            }

            // Returned even when fileExists is true; the caller decides whether to copy.
            return newAdminDeliveryFilePath;
        }

        /// <summary>
        /// Establece los lugares en la máquina donde están el Repositorio y la Carpeta de Retorno
        /// </summary>
        /// <param name="repositoryFolder">Ruta donde está el Repositorio</param>
        /// <param name="deliveryFolder">Ruta donde está la carpeta de Retorno</param>
        private void SetRADFolders(string repositoryFolder, string deliveryFolder)
        {
            // Every station receives the same two folder names; the admin station is configured
            // separately in its constructor.
            foreach (TestStation testStation in this.TestStations)
            {
                testStation.SetRADFolders(repositoryFolder, deliveryFolder);
            }
        }

        /// <summary>
        /// Escribe mensaje en el log de distribución, cuando un T/S se distribuye correctamente
        /// </summary>
        /// <param name="testSet">T/S</param>
        /// <param name="testCampaignContainerId">Identificador de la Campaña en la que se distribuyó el T/S</param>
        /// <param name="testStation">Estación de Prueba</param>
        protected void LogDistributeTestsMessage(FileInfo testSet, long testCampaignContainerId, TestStation testStation)
        {
            if (testSet != null && testStation != null)
            {
                // Nothing is logged when either argument is null; the line is the file name, an
                // arrow, the station Id and the success resource text.
                this.LogBuilder.AppendLine(testSet.Name + " -> " + testStation.Id + Properties.Resources.DistributedSuccessfully);
            }
        }

        /// <summary>
        /// Escribe mensaje en el log de distribución, cuando un T/S falla al distribuirse
        /// </summary>
        /// <param name="message">Mensaje de error</param>
        /// <param name="testSet">Archivo T/S</param>
        /// <param name="testStation">Estación de Prueba</param>
        protected void LogDistributeTestsError(string message, FileInfo testSet, TestStation testStation)
        {
            // Four combinations: neither part gives the bare message; station only gives Id,
            // CallingHelp text and message; file only gives name, CallingHelp text and message;
            // both give name, TSonTestStation text, Id, Problem text and message.
            if (testSet == null)
            {
                if (testStation == null)
                {
                    this.LogBuilder.AppendLine(message);
                    return;
                }

                this.LogBuilder.AppendLine(testStation.Id + Properties.Resources.CallingHelp + message);
                return;
            }

            if (testStation == null)
            {
                this.LogBuilder.AppendLine(testSet.Name + Properties.Resources.CallingHelp + message);
                return;
            }

            this.LogBuilder.AppendLine(testSet.Name + Properties.Resources.TSonTestStation + testStation.Id + Properties.Resources.Problem + message);
        }

        /// <summary>
        /// Escribe mensaje en el log de recogida, cuando un T/S se recoge correctamente
        /// </summary>
        /// <param name="message">Mensaje</param>
        /// <param name="testSetFile">Archivo T/S</param>
        /// <param name="testStation">Estación de Prueba</param>
        protected void LogCollectTestsMessage(string message, FileInfo testSetFile, TestStation testStation)
        {
            // Writes nothing when the file or the station is null, so the caller's counter can
            // change without a log line.
            if (testSetFile != null && testStation != null)
            {
                this.LogBuilder.AppendLine(testSetFile.Name + " -> " + testStation.Id + Properties.Resources.Problem + message);
            }
        }

        /// <summary>
        /// Escribe mensaje en el log de recogida, cuando un T/S falla al recogerse
        /// </summary>
        /// <param name="message">Mensaje</param>
        /// <param name="testSetFileName">Nombre del archivo T/S</param>
        /// <param name="testStation">Estación de Prueba</param>
        protected void LogCollectTestsError(string message, string testSetFileName, TestStation testStation)
        {
            // Same four-way branching as LogDistributeTestsError, but the file comes as a name
            // string, so exceptions built without a FileInfo can still name the file; when both
            // are present the arrow form is used.
            if (testSetFileName == null)
            {
                if (testStation == null)
                {
                    this.LogBuilder.AppendLine(message);
                    return;
                }

                this.LogBuilder.AppendLine(testStation.Id + Properties.Resources.CallingHelp + message);
                return;
            }

            if (testStation == null)
            {
                this.LogBuilder.AppendLine(testSetFileName + Properties.Resources.CallingHelp + message);
                return;
            }

            this.LogBuilder.AppendLine(testSetFileName + " -> " + testStation.Id + Properties.Resources.Problem + message);
        }
    }
}
