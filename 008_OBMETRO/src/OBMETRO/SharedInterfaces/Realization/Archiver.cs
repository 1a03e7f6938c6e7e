/*
 * Wraps SharpZipLib to build and read zip archives, using the password given to the constructor
 * where one is set. It packs the single stream in arcStream into the file arcFullName as one entry
 * and unpacks it back, packs a whole directory into arcFullName or unpacks an archive into a
 * folder, splits a zip stream into one memory stream per entry, and zips a plain file through the
 * static CompressFile. Instance state carries over between calls: Decompress replaces arcStream
 * with the unpacked data, and arcFullName stays fixed once generated. Failures leave ObmetroError
 * and archEx for the caller to inspect. CheckConfig runs Compress and Decompress on random bytes
 * to test the round trip.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections.Specialized;
using SharedInterfaces.Realization;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;


namespace OBMETRO.SharedInterfaces.Realization
{
    public class Archiver
    {
        /// <summary>
        /// Log source name for every message of this class.
        /// </summary>
        private const string _myname = "Archiver";

        #region Variables

        /// <summary>
        /// Last exception met by DecompressToDirectory; it is not cleared between calls.
        /// </summary>
        public Exception archEx;
        /// <summary>
        /// Input of Compress and Decompress, and after a successful Decompress the unpacked data.
        /// </summary>
        private Stream _stream;
        private string _arcFullName = string.Empty;
        /// <summary>
        /// Password used by Compress, Decompress, CompressDirectory and DecompressToDirectory, but
        /// not by DecompressFiles; it stays null with the parameterless constructor.
        /// </summary>
        private string _archPass;
        /// <summary>
        /// Set only by Decompress and DecompressToDirectory on failure and never reset, so a value
        /// from an earlier call can remain after a later success.
        /// </summary>
        private ObmetroErrorCode _obmetroErrorCode;


        #endregion

        #region Constructor
        /// <summary>
        /// Logs nothing and leaves the password null.
        /// </summary>
        public Archiver()
        {

        }

        public Archiver(string password)
        {
            // Reading Name and Version loads the SharpZipLib assembly, so a missing library makes
            // this constructor throw.
            LogAdapter.Log(LogLevel.Info, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "ArchiveAdapterName", true) +
                this.Name +
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "version", true) +
                this.Version + ".");
            LogAdapter.Log(LogLevel.Debug, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "StartInitArchiveAdapter", true));
            _archPass = password;
            LogAdapter.Log(LogLevel.Debug, _myname,
                "\tEnd init archive adapter");

        }
        #endregion

        #region Property

        public Stream arcStream
        {
            get
            {
                return _stream;
            }
            set
            {
                _stream = value;
            }
        }

        public ObmetroErrorCode ObmetroError
        {
            get
            {
                return _obmetroErrorCode;
            }
        }

        public string arcFullName
        {

            get
            {
                // On first read the name is generated as "check_" followed by a new GUID, a
                // relative path in the current working directory, and later reads return the same
                // value; an explicitly set empty value is replaced the same way.
                if (string.IsNullOrEmpty(_arcFullName))
                {
                    _arcFullName = "check_" + Guid.NewGuid();
                }
                return _arcFullName;
            }
            set
            {
                _arcFullName = value;
            }
        }

        #endregion
        /// <summary>
        /// Compress incoming stream and put it as one and only file in a new archive.
        /// The new archive is placed on disk as [arcFullName].
        /// </summary>
        public bool Compress()
        {
            LogAdapter.Log(LogLevel.Debug, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "StartCompressionDebug", true));
            try
            {
                // rewind the stream
                _stream.Seek(0, SeekOrigin.Begin);

                // FileMode.CreateNew makes the call fail and return false when arcFullName already
                // exists; reading the property here also fixes the generated name that CheckConfig
                // and CompressDirectory then use.
                FileStream outputStream = new FileStream(arcFullName, FileMode.CreateNew, FileAccess.Write);
                ZipOutputStream stream = new ZipOutputStream(outputStream);
                stream.Password = _archPass;
                // The whole input is read into one buffer sized by Length, so the stream must be
                // seekable and shorter than 2 GB for the int cast.
                byte[] buffer = new byte[_stream.Length];
                _stream.Read(buffer, 0, (int)_stream.Length);
                stream.Password = _archPass;
                // Level 9 is the strongest deflate compression.
                stream.SetLevel(9);
                // The single entry is always named DataSet.xml whatever the input holds; CRC and
                // size are set before PutNextEntry so the entry header carries them.
                ZipEntry entry = new ZipEntry("DataSet.xml");
                Crc32 crc1 = new Crc32();
                crc1.Reset();
                crc1.Update(buffer);
                entry.Crc = crc1.Value;
                entry.Size = buffer.Length;
                stream.PutNextEntry(entry);
                stream.Write(buffer, 0, buffer.Length);
                stream.CloseEntry();
                // Finish writes the zip central directory; the file is then closed through
                // outputStream.
                stream.Finish();
                outputStream.Close();
            }
            catch (Exception e)
            {
                LogAdapter.Log(LogLevel.Error, _myname,
                    ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "ArchivingDataError", true), e);
                return false;
            }
            LogAdapter.Log(LogLevel.Debug, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "CompressionCompleteSuccessful", true));
            LogAdapter.Log(LogLevel.Info, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "CompressionCompleteSuccessful", true));
            return true;
        }

        public object Configure(object owner)
        {
            return null;
        }
        /// <summary>
        /// Decompress incoming stream with one compressed file
        /// </summary>
        /// <returns>true if all OK</returns>
        public bool Decompress()
        {
            LogAdapter.Log(LogLevel.Debug, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "StartDecompression", true));
            // rewind the stream
            _stream.Seek(0, SeekOrigin.Begin);
            // The rewind happens before the try, so a null or unseekable arcStream throws to the
            // caller instead of returning false.
            ZipInputStream zipInStream = new ZipInputStream(_stream);
            try
            {
                MemoryStream memStream = new MemoryStream();
                zipInStream.Password = _archPass;
                byte[] data = new byte[4096];

                try
                {
                    // Only the first entry is read; a failure reading its header sets
                    // DecompressError, while errors later in the body set UndefinedError.
                    zipInStream.GetNextEntry();
                }
                catch (Exception e)
                {
                    _obmetroErrorCode = ObmetroErrorCode.DecompressError;
                    LogAdapter.Log(LogLevel.Error, _myname,
                        ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "UntarringError", true), e);
                    return false;
                }
                // Copies in 4096-byte chunks until Read returns 0 at the end of the entry.
                while (true)
                {
                    int count = zipInStream.Read(data, 0, data.Length);
                    if (count <= 0)
                        break;
                    memStream.Write(data, 0, count);
                }
                // The new stream is left positioned at its end, so callers must Seek to 0 before
                // reading, as CheckConfig does.
                _stream = memStream;
            }
            catch (Exception e)
            {
                _obmetroErrorCode = ObmetroErrorCode.UndefinedError;
                LogAdapter.Log(LogLevel.Error, _myname,
                    ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "UntarringError", true), e);
                return false;
            }
            finally
            {
                // Closing the zip stream also closes the original input stream, since SharpZipLib
                // input streams own their base stream by default; this happens on success and on
                // failure.
                zipInStream.Close();
                zipInStream = null;

            }
            LogAdapter.Log(LogLevel.Debug, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "DecompressionÑomplete²uccessful", true));
            LogAdapter.Log(LogLevel.Info, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "DecompressionÑomplete²uccessful", true));
            return true;
        }

        public string Name
        {
            get
            {
                // Loads the library by its simple name on every read and returns the name from its
                // assembly identity.
                AssemblyName asmName = Assembly.Load("ICSharpCode.SharpZipLib").GetName();
                return asmName.Name;
            }

        }

        public string Type
        {
            get { return null; }
        }

        public void UnLoad()
        {

        }

        public object Version
        {
            get
            {
                // Returns the loaded assembly's System.Version, boxed as object.
                AssemblyName asmName = Assembly.Load("ICSharpCode.SharpZipLib").GetName();
                return asmName.Version;
            }
        }
        public bool CheckConfig()
        {
            LogAdapter.Log(LogLevel.Debug, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "CheckConfArchAdapter", true));
            try
            {
                // Round trip test: 1024 random bytes are compressed into the file arcFullName,
                // that file is reopened as the input, decompressed, and the result is compared
                // byte for byte with the original.
                byte[] testData = new byte[1024];
                Random rand = new Random();
                rand.NextBytes(testData);
                this.arcStream = new MemoryStream(testData);
                if (!this.Compress()) return false;
                // Uses the field, already filled by the arcFullName read inside Compress; the
                // FileStream opened here is closed by Decompress together with its zip stream.
                _stream = new FileStream(_arcFullName, FileMode.Open, FileAccess.Read);
                if (!this.Decompress()) return false;
                arcStream.Seek(0, SeekOrigin.Begin);
                byte[] resultData = new byte[arcStream.Length];
                arcStream.Read(resultData, 0, (int)arcStream.Length);
                if (testData.Length != resultData.Length)
                {
                    LogAdapter.Log(LogLevel.Error, _myname,
                        ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "DifferentInformationSize", true));
                    return false;
                }
                for (int i = 0; i < testData.Length; i++)
                {
                    // Length and content mismatches log the same message, and on every failure
                    // path the archive file is left on disk.
                    if (testData[i] != resultData[i])
                    {
                        LogAdapter.Log(LogLevel.Error, _myname,
                            ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "DifferentInformationSize", true));
                        return false;
                    }
                }
                // On success the unpacked memory stream is closed and the archive file deleted.
                _stream.Close();
                File.Delete(_arcFullName);
            }
            catch (Exception e)
            {
                LogAdapter.Log(LogLevel.Error, _myname,
                    ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "ArchiveAdapterCheckError", true), e);
                return false;
            }
            LogAdapter.Log(LogLevel.Info, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "CheckArchiveAdapterConfigInfo", true));
            return true;
        }


        /// <summary>
        /// Compress file at specified path into a zip archive
        /// </summary>
        public static void CompressFile(string inFile, string outFile)
        {
            // Static and without a password: reads the whole input file into memory and writes one
            // entry named after it, stamped with the current time; File.Create overwrites an
            // existing output file.
            Crc32 crc1 = new Crc32();
            ZipOutputStream osw = new ZipOutputStream(File.Create(outFile));
            byte[] buf = File.ReadAllBytes(inFile);
            ZipEntry entry = new ZipEntry(Path.GetFileName(inFile));
            entry.DateTime = DateTime.Now;
            entry.Size = buf.Length;
            crc1.Reset();
            crc1.Update(buf);
            entry.Crc = crc1.Value;
            osw.PutNextEntry(entry);
            osw.Write(buf, 0, buf.Length);
            osw.Finish();
            // Close also closes the underlying file stream.
            osw.Close();
        }

        /// <summary>
        /// Decompress given zip stream.
        /// </summary>
        /// <returns>Returns streams maped by entry name</returns>
        public ListDictionary DecompressFiles(Stream zipStream)
        {
            try
            {
                LogAdapter.Log(LogLevel.Debug, _myname,
                ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "DecompressingFiles", true));
                // Rewinds the input and then reads every entry; no password is set on this zip
                // stream.
                zipStream.Seek(0, SeekOrigin.Begin);
                ZipInputStream zipInStream = new ZipInputStream(zipStream);
                ListDictionary resStream = new ListDictionary();
                ZipEntry entry;
                while ((entry = zipInStream.GetNextEntry()) != null)
                {
                    string file = entry.Name;
                    // Entries with an empty name are skipped; directory entries have a name, so
                    // they appear with an empty stream.
                    if (file != string.Empty)
                    {
                        int size = 2048;
                        MemoryStream memStream = new MemoryStream(size);
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = zipInStream.Read(data, 0, data.Length);
                            if (size <= 0) break;
                            memStream.Write(data, 0, size);
                        }
                        // Each memory stream is left positioned at its end; a repeated entry name
                        // makes ListDictionary.Add throw, which leads to the catch and a null
                        // result.
                        resStream.Add(file, memStream);
                    }
                }
                zipInStream.Close();
                LogAdapter.Log(LogLevel.Debug, _myname,
                    ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "FilesDecompressingStatus", true));
                return resStream;
            }
            catch(Exception e)
            {
                // The error message includes the input length, or the NoData text when the input
                // is null.
                LogAdapter.Log(LogLevel.Error, _myname,
                    string.Format(ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "UnarchivingFilesError", true),
                    zipStream != null ? zipStream.Length.ToString() : ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "NoData", true)),
                    e);
                return null;
            }
            
        }

        /// <summary>
        /// Compress temporary directory
        /// </summary>
        public bool CompressDirectory(string pathTempDir, bool deleteFolder = true)
        {
            // Set by the FastZip failure events for any directory or file that cannot be scanned;
            // checked only after the archive is written and the folder cleaned up.
            bool failer = false;
            bool result = false;

            FastZipEvents events = new FastZipEvents();
            events.DirectoryFailure += delegate(object sender, ScanFailureEventArgs e)
            {
                failer = true;
            };
            events.FileFailure += delegate(object sender, ScanFailureEventArgs e)
            {
                failer = true;
            };

            FastZip fastZip = new FastZip(events);
            fastZip.Password = _archPass;

            // Packs the whole directory tree with no file or directory filter into the file named
            // by the _arcFullName field, read directly, so arcFullName must have been set or read
            // before this call; exceptions from CreateZip are not caught here.
            fastZip.CreateZip(_arcFullName, pathTempDir, true, string.Empty, string.Empty);

            // The result is true only when the written archive file is non-empty.
            using (FileStream fileStream = new FileStream(_arcFullName, FileMode.Open))
            {
                byte[] byteArray = new byte[fileStream.Length];
                fileStream.Read(byteArray, 0, byteArray.Length);
                if (byteArray.Length != 0)
                {
                    result = true;
                }
            }
            // Cleanup runs before the failure check, so with deleteFolder true the folder goes to
            // ObmetroHelper.EmptyDir even when packing reported failures.
            if (deleteFolder)
            {
                ObmetroHelper.EmptyDir(pathTempDir, true);
            }
            if (failer)
            {
                throw new Exception(ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "ReplicaPackagingError", true));
            }
            return result;
        }

        /// <summary>
        /// Распаковка реплики во временную папку
        /// </summary>
        public string DecompressToDirectory(Stream stream, string retPath = null)
        {
            // Returns the extraction folder on success and string.Empty on any failure, with the
            // exception kept in archEx and ObmetroError set to DecompressError.
            string pathTempZip = string.Empty;
            string retPath2 = string.Empty;
            try
            {
                bool failer = false;
                FastZipEvents events = new FastZipEvents();
                // Each reported failure is flagged and logged; archEx ends up holding the last
                // reported exception, which is thrown after extraction.
                events.DirectoryFailure += delegate(object sender, ScanFailureEventArgs e)
                {
                    failer = true;
                    if (e.Exception != null)
                    {
                        LogAdapter.Log(LogLevel.Error, _myname, e.Exception.Message);
                        archEx = e.Exception;

                    }
                };
                events.FileFailure += delegate(object sender, ScanFailureEventArgs e)
                {
                    failer = true;
                    if (e.Exception != null)
                    {
                        LogAdapter.Log(LogLevel.Error, _myname, e.Exception.Message);
                        archEx = e.Exception;
                    }
                };

                FastZip fastZip = new FastZip(events);
                fastZip.CreateEmptyDirectories = true;
                fastZip.Password = _archPass;

                // The input is copied from its current position, without rewinding, into a
                // temporary file, since ExtractZip works on a file name.
                pathTempZip = ObmetroHelper.GetTempPath() + Path.GetRandomFileName();
                using (FileStream fs = new FileStream(pathTempZip, FileMode.Create))
                {
                    stream.CopyTo(fs);
                }

                // Without retPath a new random folder under the temp path is used; a given folder
                // is created if missing and may already hold files.
                if (string.IsNullOrEmpty(retPath))
	            {
                    retPath2 = ObmetroHelper.GetTempPath() + Path.GetRandomFileName();
	            }
                else
	            {
                    retPath2 = retPath;
	            }
                
                if(!Directory.Exists(retPath2))
                    Directory.CreateDirectory(retPath2);
                // The empty filter extracts every entry, and CreateEmptyDirectories set above also
                // recreates empty folders.
                fastZip.ExtractZip(pathTempZip, retPath2, string.Empty);

                if (failer)
                {
                    _obmetroErrorCode = ObmetroErrorCode.DecompressError;
                    throw archEx != null ? archEx : new Exception(ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "ReplicaUnpackingError", true));
                }
                return retPath2;
            }
            catch(Exception e)
            {
                archEx = e;
                // On failure the target folder is passed to ObmetroHelper.EmptyDir, including a
                // folder supplied by the caller.
                if(Directory.Exists(retPath2))
                    ObmetroHelper.EmptyDir(retPath2, true);
                LogAdapter.Log(LogLevel.Error, _myname,
                    ResourcesManager.Instance().GetMember("obmetro_FTPTransport", "ReplicaUnpackingError", true), e);
                _obmetroErrorCode = ObmetroErrorCode.DecompressError;
                return string.Empty;
            }
            finally
            {
                // The temporary zip copy is deleted on both success and failure.
                File.Delete(pathTempZip);
            }
        }
    }
}
