/*
 * Turns a metadata string into a JavascriptResourceInfo with an optional PDF image resource id and
 * a list of image resource ids. When the text has exactly one semicolon, the part before it must
 * parse as a long and becomes the PDF id, and the part after it is read as the comma-separated id
 * list; otherwise the whole text is that list.
 */
using System;
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business {
    public class JavascriptResourceInfo {
        private long? pdfImageResourceId;
        public long? PdfImageResourceId {
            get {
                return pdfImageResourceId;
            }
            set {
                pdfImageResourceId = value;
            }
        }

        private List<long> resourceIds;
        public List<long> ResourceIds {
            get {
                return resourceIds;
            }
            set {
                resourceIds = value;
            }
        }

        public JavascriptResourceInfo()
            : base() {
            // Starts empty, so Parse can add ids directly and callers get an empty list rather
            // than null when no ids are given.
            ResourceIds = new List<long>();
        }
    }

    public static class JavascriptTaskMetadataParser {
        public static JavascriptResourceInfo Parse(string metadataText) {
            JavascriptResourceInfo resourceInfo = new JavascriptResourceInfo();
            string imagesText = metadataText;
            string[] pdfSplit = imagesText.Split(new char[] { ';' });
            // Example: "7;3,4" gives PDF id 7 and ids 3 and 4, while "1;2;3" splits into three
            // parts, so the whole text goes to the comma split and fails long.Parse there.
            if (pdfSplit.Length == 2) {
                long pdfImageResourceId;
                if (!long.TryParse(pdfSplit[0], out pdfImageResourceId)) {
                    throw new OnlyNumbersAllowedJavascriptTaskMetadataException();
                }
                resourceInfo.PdfImageResourceId = pdfImageResourceId;
                
                imagesText = pdfSplit[1];
            }

            string[] imageIds = imagesText.Split(new char[] { ',' });
            // Empty text, as in "7;", yields no ids; an empty entry, such as the one after a
            // trailing comma, fails long.Parse and is rethrown as the metadata exception.
            if (!string.IsNullOrEmpty(imagesText) && imageIds.Length > 0) {
                try {
                    foreach (string id in imageIds) {
                        resourceInfo.ResourceIds.Add(long.Parse(id));
                    }
                }
                catch (Exception ex) {
                    throw new OnlyNumbersAllowedJavascriptTaskMetadataException("The properties metadataId and pdfmetadataId should be filled with a semi comma separated list of image ids and optionally a single pdf resource id preceeded by a semicolon.", ex);
                }
            }
            return resourceInfo;
        }
    }
}
