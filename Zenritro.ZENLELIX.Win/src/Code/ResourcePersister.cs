/*
 * Writes Resource content to uniquely named files in a working folder and removes those files
 * later. Every name comes from GetTempFileName, which puts CONST_TAG before a reshaped GUID, and
 * DeleteFiles finds the files again by that prefix, so both must use the same TargetDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows;

using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Graphics = System.Drawing.Graphics;

using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    static class ResourcePersister
    {
        #region Public members

        /// <summary>
        /// Defaults to the system temp path; changing it moves both new files and the folder
        /// DeleteFiles scans, leaving earlier files in the old folder.
        /// </summary>
        public static string TargetDir
        {
            get { return _tempFolder; }
            set { _tempFolder = value; }
        }

        #endregion

        #region Fields

        private const string CONST_TAG = "a8xc";

        private static string _tempFolder = System.IO.Path.GetTempPath();

        private static readonly System.Random _random = new System.Random();

        #endregion

        #region Static members

        public static System.Collections.Generic.List<Resource> SaveMediaResourcesToDisk(ResourceList resources)
        {
            System.Collections.Generic.List<Resource> tempFiles = new System.Collections.Generic.List<Resource>();

            // Only the formats listed below are written; any other format is skipped and left out
            // of the returned list, which holds the same Resource objects that were passed in.
            foreach (Resource resource in resources.Resources)
            {
                switch (resource.Format)
                {
                    case MediaResourceFormat.Flash:
                    case MediaResourceFormat.SilverLight:
                    case MediaResourceFormat.HTML:
                    case MediaResourceFormat.JS:

                        if (!resource.IsEmpty)
                        {
                            string path = GetTempFileName();
                            resource.SaveToFile(path, true, false);

                            // ImageBytes is cleared only after the write, so the resources in the
                            // returned list no longer hold these bytes.
                            resource.ImageBytes = null;

                            tempFiles.Add(resource);
                        }
                        break;

                    case MediaResourceFormat.PDF:

                        // PDFs of type Test are not written, and the PDFs that are written keep
                        // their original extension, unlike the formats above.
                        if (!resource.IsEmpty && resource.Type != ResourceType.Test)
                {
                            resource.SaveToFileWithOriginalExtension(GetTempFileName(), true, false);

                            resource.ImageBytes = null;

                            tempFiles.Add(resource);
                        }
                        break;
                }
            }
            return tempFiles;
        }

        public static void DeleteFiles()
        {
            // The pattern CONST_TAG plus *.* matches the generated names, since each of them
            // contains a dot.
            string[] files = Directory.GetFileSystemEntries(TargetDir, string.Concat(CONST_TAG, "*.*"));
            foreach (string sFile in files)
            {
                // Failures are ignored per file, so one locked or vanished file does not stop the
                // rest from being deleted.
                try
                {
                    File.Delete(sFile);
                }
                catch (System.Exception)
                {
                }
            }
        }

        public static string SaveToTempFile(Resource r)
        {
            string sTempFileName = GetTempFileName();
            r.SaveToFile(sTempFileName, false, false);
            return sTempFileName;
        }

        public static string SaveResizedToTempFile(Resource resource, Size dimensions, bool isAspectRatio = true,
            InterpolationMode interpolationMode = InterpolationMode.Default, bool forcePostResize = true)
        {
            string sTempFileName = GetTempFileName();

            resource.SaveToFileResized(sTempFileName, false, forcePostResize, dimensions, isAspectRatio, interpolationMode);
            return sTempFileName;
        }

        #endregion

        #region Private members

        private static string GetTempFileName()
        {
            string sTempFileName = Path.Combine(TargetDir, CONST_TAG + GetFormattedTag());
            return sTempFileName;
        }

        private static string GetFormattedTag()
        {
            string guid = Guid.NewGuid().ToString();

            string[] parts = guid.Split('-');

            // A GUID string splits into five parts, so this picks 1, 2 or 3, never the first or
            // last part.
            int i = _random.Next(1, parts.Length - 1);

            string result = string.Empty;

            // Parts are joined with spaces and a dot goes before part i; with i = 2, parts aaaa,
            // bbbb, cccc, dddd, eeee give aaaa bbbb. cccc dddd eeee.
            for (int n = 0; n < parts.Length; n++)
            {                
                if (n == i)
                    result += ".";

                if (n > 0)
                    result += " ";

                result += parts[n];
            }
            return result;
        }

        #endregion
    }
}
