/*
 * Moves file contents between disk, a web response and arbitrary streams, and archives processed
 * files. GetFileStream uses FindFiles to pick the first file in sorted order and opens it for
 * reading. The caller can then copy it with StreamToResponse and later move it into the AUDIT
 * folder with ClearFile. StreamToFile goes the other way and writes a seekable stream into a new
 * file. Each copy helper closes the streams it is given, so callers must not use them afterwards.
 */
using System;
using System.Linq;
using System.Web;
using System.IO;
using System.Xml.Serialization;


namespace ValsaVex.Flow
{
    public static class FlowFileManager
    {

        #region Methods
        /// <summary>
        /// Find list of files for a specific file name pattern
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="sFilePattern"></param>
        public static string[] FindFiles(string sFilePath, string sFilePattern)
        {
            // Directory.GetFiles returns full paths and throws if sFilePath does not exist; an
            // empty or null pattern means every file in the folder.
            string[] sFiles = null;			
            //filename pattern
            if(string.IsNullOrEmpty(sFilePattern))
            {
                sFiles = Directory.GetFiles(sFilePath);
            }
            else
            {
                sFiles = Directory.GetFiles(sFilePath, sFilePattern);
            }
            // Sorting gives a stable order, so GetFileStream picks the same first file for the
            // same folder contents; the default string comparer is culture-sensitive.
            Array.Sort(sFiles);
            return sFiles;
        }

        /// <summary>
        /// Streaming from one to the writer back to the response
        /// </summary>
        /// <param name="fileStream"></param>
        /// <param name="Response"></param>
        public static void StreamToResponse(Stream fileStream, HttpResponse Response)
        {
            // Copies in 256-byte chunks until Read returns 0. Closing the reader also closes
            // fileStream, and closing the writer closes Response.OutputStream, so nothing more can
            // be written to the response afterwards.
            BinaryReader cplfinalRead = new BinaryReader(fileStream);
            BinaryWriter cplfinalStream = new BinaryWriter(Response.OutputStream);
            int _size = 256;
            byte[] b = new byte[_size];
            int read = cplfinalRead.Read(b, 0, _size);
            while (read > 0)
            {
                cplfinalStream.Write(b, 0, read);
                read = cplfinalRead.Read(b, 0, _size);
            }
            cplfinalRead.Close();
            cplfinalStream.Close();
        }

        /// <summary>
        /// Move to Audit Directory
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="sFileName"></param>
        public static void ClearFile(string sFilePath, string sFileName)
        {
            // The source path is plain concatenation, so sFilePath must end with a directory
            // separator for it to name the file, while the target goes through Path.Combine into
            // an AUDIT subfolder. File.Move throws if that folder is missing or the target name
            // already exists.
            string sCurrentFile = String.Format("{0}{1}", sFilePath, sFileName);
            string sAuditFile = Path.Combine(sFilePath, "AUDIT", sFileName);
            // check if file exists
            if (File.Exists(sCurrentFile))
            {
                File.Move(sCurrentFile, sAuditFile);
            }
        }

        /// <summary>
        /// Get File Stream
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="sFilePattern"></param>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public static Stream GetFileStream(string sFilePath, string sFilePattern, out string sFileName)
        {

            // Only the first sorted match is opened, and the caller owns the returned stream and
            // must close it. With no match, sFileName is set to an empty string and null is
            // returned.
            string[] s = FindFiles(sFilePath, sFilePattern);
            if (s.Length > 0)
            {
                sFileName = s[0];
                FileInfo xmlFile = new FileInfo(sFileName);
                return xmlFile.OpenRead();
            }
            else
            {
                sFileName = "";
                return null;
            }
        }

        public static void StreamToFile(Stream bodyStream, string sFileName)
        {
            if (string.IsNullOrEmpty(sFileName))
            {
                throw new Exception("File name empty.");
            }

            // Rewinding means bodyStream must be seekable, and the whole content is written no
            // matter where an earlier reader left the position.
            bodyStream.Position = 0;
            BinaryReader br = new BinaryReader(bodyStream);
            BinaryWriter bw = null;
            try
            {
                // FileMode.Create overwrites an existing file, and FileShare.None keeps other
                // openers out until the writer is closed.
                bw = new BinaryWriter(
                    new FileInfo(sFileName).Open(
                        FileMode.Create,
                        FileAccess.ReadWrite,
                        FileShare.None));

                try
                {
                    int _size = 256;
                    byte[] b = new byte[_size];
                    int read = br.Read(b, 0, _size);
                    while (read > 0)
                    {
                        bw.Write(b, 0, read);
                        read = br.Read(b, 0, _size);
                    }
                }
                catch (Exception xFile)
                {
                    throw new Exception("Could not write to the stream.", xFile);
                }
                finally
                {
                    if (bw != null) bw.Close();
                }
            }
            catch (Exception xFile)
            {
                // This catch also wraps exceptions from the inner block, so a write failure
                // reaches the caller as "Could not create file." with "Could not write to the
                // stream." as its inner exception.
                throw new Exception("Could not create file.", xFile);
            }
            finally
            {
                // Closing the reader also closes bodyStream, so the caller cannot reuse it.
                if (br != null) br.Close();
            }
        }

        #endregion
    }
}
