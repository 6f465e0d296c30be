/*
 * Streams a file through XML serialization as a sequence of base64 chunk elements, so a large file
 * travels without being held in memory at once. On the sending side WriteXml reads the file at
 * FilePath in BufferSize pieces and writes its name, size and chunks. On the receiving side
 * ReadXml rebuilds the file under the configured download folder and replaces FilePath with the
 * new location. Both sides report progress through the shared static Progress handler, with
 * FileSize as the total. The element order FileName, FileSize, Chunks must match between the two
 * methods.
 */
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Web;
using System;
using System.Net.NetworkInformation;


namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Xml serializable data stream used for transfer of big amount of data over network.
    /// The file is written and read in base64 encoded chunks, so it is never loaded into memory as a whole.
    /// </summary>
    public class BatchStream : IXmlSerializable
    {
        private const string NAMESPACE = "http://www.testing-system.example/batchstream";
        /// <summary>
        /// Default chunk size in bytes; each full 4096-byte chunk becomes 5464 base64 characters
        /// (1366 groups of four).
        /// </summary>
        private const int DefaultChunkSize = 4096;
        private const string RootName = "BatchStream";
        private const string ChunksName = "Chunks";
        private const string ChunkName = "Chunk";
        private const string FileNameName = "FileName";
        private const string FileSizeName = "FileSize";
        /// <summary>
        /// Static, so one handler receives progress from every instance, with the working
        /// BatchStream passed as sender.
        /// </summary>
        public static EventHandler<ProgressEventArgs> Progress;
        /// <summary>
        /// Only WriteXml reads this; the parameterless constructor leaves it 0, and ReadXml does
        /// not use it.
        /// </summary>
        private int BufferSize { get; set; }
        public string FilePath { get; private set; }
        /// <summary>
        /// Total used in progress reports: taken from the real file length when writing and from
        /// the FileSize element when reading.
        /// </summary>
        private long FileSize { get; set; }

        public BatchStream()
        {
            BufferSize = 0;
            FilePath = string.Empty;
            FileSize = 0;
        }

        public BatchStream(string filePath, int bufferSize = DefaultChunkSize)
        {
            BufferSize = bufferSize;
            FilePath = filePath;
            FileSize = 0;
        }

        /// <summary>
        /// Loads the schema file mapped from the namespace string plus .xsd through the current
        /// HTTP context, so it needs a running web request, then adds it to the set and names the
        /// root element.
        /// </summary>
        static public XmlQualifiedName BatchStreamSchema(XmlSchemaSet xs)
        {
            XmlSerializer src_ser = new XmlSerializer(typeof(XmlSchema));
            string path = null;
            path = HttpContext.Current.Server.MapPath(NAMESPACE + ".xsd");
            var xsd = (XmlSchema)src_ser.Deserialize(new XmlTextReader(path));
            xs.XmlResolver = new XmlUrlResolver();
            xs.Add(xsd);
            return new XmlQualifiedName(RootName, NAMESPACE);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader on the wrapper element; consumes it, the FileName, FileSize and
        /// Chunks children, and the closing tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();

            // Lower-casing first makes the placeholder match whatever its case in the configured
            // value; the whole resulting path is lower case too.
            string path = AppContext.Current.Configuration.BatchDownloadTargetFolder.ToLowerInvariant();
            if (path.Contains("%current_batch_download_folder%"))
            {
                path = path.Replace("%current_batch_download_folder%", Path.GetTempPath());
            }
            // GetFileName keeps only the last path segment of the name that was sent.
            string fileName = Path.GetFileName(reader.ReadElementString(FileNameName, NAMESPACE));
            // WriteXml sends the name without extension, so a sent name such as report becomes
            // report.zip here.
            FilePath = Path.Combine(path, Path.ChangeExtension(fileName, ".zip"));
            FileSize = Int64.Parse(reader.ReadElementString(FileSizeName, NAMESPACE));

            // FileMode.Create overwrites an existing file of the same name.
            using (FileStream stream = File.Open(FilePath, FileMode.Create, FileAccess.Write))
            {
                reader.ReadStartElement(ChunksName, NAMESPACE);
                string base64bytes;
                byte[] bytes;
                long currBytes = 0;
                while (reader.IsStartElement(ChunkName, NAMESPACE))
                {
                    base64bytes = reader.ReadElementString();
                    bytes = Convert.FromBase64String(base64bytes);
                    // Running total across all chunks so far, reported against the declared
                    // FileSize.
                    currBytes += bytes.Length;
                    stream.Write(bytes, 0, bytes.Length);
                    // Flushing per chunk puts each chunk's bytes on disk before its progress is
                    // reported.
                    stream.Flush();
                    ReportProgress(currBytes);
                }
                // Closes Chunks; the next ReadEndElement closes the wrapper element.
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        private void ReportProgress(long currentBytes)
        {
            if (Progress != null)
            {
                Progress(this, new ProgressEventArgs(currentBytes, FileSize));
            }
        }

        /// <summary>
        /// Writes only the inner content; the wrapper element belongs to the caller. With a
        /// 10000-byte file and a 4096 buffer, chunks of 4096, 4096 and 1808 bytes are written.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            byte[] buffer = new byte[BufferSize];
            using (FileStream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
            {
                // Size comes from the real file, replacing the 0 set by the constructor.
                FileSize = stream.Length;
                writer.WriteElementString(FileNameName, NAMESPACE, Path.GetFileNameWithoutExtension(FilePath));
                writer.WriteElementString(FileSizeName, NAMESPACE, FileSize.ToString());
                writer.WriteStartElement(ChunksName, NAMESPACE);
                // Disposing the BinaryReader in the finally block also closes the underlying
                // FileStream.
                BinaryReader reader = new BinaryReader(stream);
                int count;
                try
                {
                    // Read returns 0 at end of file, which ends the loop; an empty file yields an
                    // empty Chunks element.
                    count = reader.Read(buffer, 0, BufferSize);
                    while (count > 0)
                    {
                        writer.WriteStartElement(ChunkName, NAMESPACE);
                            writer.WriteBase64(buffer, 0, count);
                        writer.WriteEndElement();
                        writer.Flush();
                        count = reader.Read(buffer, 0, BufferSize);
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Generic progress arguments
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Cumulative count of bytes so far, not the size of the last chunk.
        /// </summary>
        public long BytesRead { get; private set; }
        public long BytesTotal { get; private set; }

        public ProgressEventArgs(long bytesRead, long bytesTotal)
        {
            BytesRead = bytesRead;
            BytesTotal = bytesTotal;
        }
    }
}
