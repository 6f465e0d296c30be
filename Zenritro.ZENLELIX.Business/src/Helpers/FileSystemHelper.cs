using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Zenritro.ZENLELIX.Business.Helpers
{
    /// <summary>
    /// File and folder operations of the repository, the delivery folder and the test stations.
    /// </summary>
    public static class FileSystemHelper
    {
        /// <summary>
        /// A file that could not be handled, with the reason.
        /// </summary>
        public class FileException
        {
            public FileException(string fileName, Exception exception)
            {
                FileName = fileName;
                Exception = exception;
            }

            public string FileName { get; private set; }

            public Exception Exception { get; private set; }
        }

        public static bool IsFileNameValid(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public static bool IsPathValid(string path)
        {
            return !string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        /// <summary>
        /// Creates the folder if it does not exist; failures are swallowed unless <paramref name="throwOnError"/> is set.
        /// </summary>
        public static void EnsureDirectory(string path, bool throwOnError)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("The folder could not be created: " + path, ex);
                if (throwOnError)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates the folder of the given file if it does not exist.
        /// </summary>
        public static void EnsureFileDirectory(string filePath, bool throwOnError)
        {
            EnsureDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)), throwOnError);
        }

        /// <summary>
        /// Full paths of the files whose names match the wildcard pattern.
        /// </summary>
        public static IList<string> GetFiles(string path, SearchOption searchOption, string searchPattern)
        {
            return new List<string>(Directory.GetFiles(path, searchPattern, searchOption));
        }

        /// <summary>
        /// Full paths of the files whose names match the regular expression; a missing or unreadable folder
        /// gives an empty list unless <paramref name="throwOnError"/> is set.
        /// </summary>
        public static IList<string> GetFiles(string path, string regexPattern, RegexOptions regexOptions, SearchOption searchOption, bool throwOnError)
        {
            var result = new List<string>();
            try
            {
                var regex = new Regex(regexPattern, regexOptions);
                foreach (string file in Directory.GetFiles(path, "*", searchOption))
                {
                    if (regex.IsMatch(Path.GetFileName(file)))
                    {
                        result.Add(file);
                    }
                }
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    throw;
                }
                LogManager.Error("The files could not be listed: " + path, ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes the files of the folder (and of its subfolders with <see cref="SearchOption.AllDirectories"/>); the folders stay.
        /// </summary>
        public static void DeleteAllFiles(string path, SearchOption searchOption)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(path, "*", searchOption))
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
        }

        /// <summary>
        /// Deletes the files of a test campaign's folder under <paramref name="path"/>.
        /// </summary>
        public static void DeleteAllFiles(string path, long testCampaignContainerId, SearchOption searchOption)
        {
            DeleteAllFiles(Path.Combine(path, testCampaignContainerId.ToString(CultureInfo.InvariantCulture)), searchOption);
        }

        /// <summary>
        /// Deletes the files that lie in the repository folder itself, not in its campaign folders.
        /// </summary>
        public static void DeleteAllFilesInRepositoryRoot()
        {
            DeleteAllFiles(AppContext.Current.RepositoryPath, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Clears the read-only flag of the files under the folder and returns the files where this failed.
        /// </summary>
        public static IList<FileException> ResetAccessRights(string path, bool recursive)
        {
            var failed = new List<FileException>();
            foreach (string file in Directory.GetFiles(path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                try
                {
                    FileAttributes attributes = File.GetAttributes(file);
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
                    }
                }
                catch (Exception ex)
                {
                    failed.Add(new FileException(file, ex));
                }
            }
            return failed;
        }
    }
}
