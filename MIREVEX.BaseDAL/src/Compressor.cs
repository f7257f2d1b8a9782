using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using MIREVEX.CommonClasses;

namespace MIREVEX.BaseDAL
{
    internal class Compressor
    {
        /// <summary>
        /// Static method to compress a buffer to a new buffer that contains compressed data
        /// </summary>
        /// <param name="buffer">Data to compress</param>
        /// <returns>compressed data</returns>
        internal static byte[] Compress(byte[] buffer)
        {
            MemoryStream ms = new MemoryStream();

            // write the data to the compressed stream
            using (BinaryWriter w = new BinaryWriter(new GZipOutputStream(ms)))
            {
                w.Write(buffer);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Static method to decompress but should only be called on a buffer that has already been
        /// compressed by the compression engine (Compress())
        /// </summary>
        /// <param name="gzBuffer">Packed data</param>
        /// <returns>Decompressed data</returns>
        internal static byte[] Decompress(byte[] gzBuffer)
        {
            MemoryStream srcstream = new MemoryStream();

            srcstream.Write(gzBuffer, 0, gzBuffer.Length);
            srcstream.Position = 0;

            MemoryStream results = new MemoryStream();

            Decompress(srcstream, results);
            srcstream.Close();

            return results.ToArray();
        }

        /// <summary>
        /// Static method to compress but should only be called on a file that requires
        /// compression.  The input is read from its start in chunks and the progress is
        /// reported through the callback.  The output stream is left open.
        /// </summary>
        /// <param name="inputStream">Data to compress</param>
        /// <param name="outputStream">Where to compress the data to</param>
        internal static void WriteCompressedFile(Stream inputStream,
                                                 Stream outputStream,
                                                 string  originalFile,
                                                 string  title,
                                                 LogNotificationMessageCallback callback)
        {
            const long CHUNK_SIZE = 4096;
            byte[] buffer = new byte[CHUNK_SIZE];

            inputStream.Seek(0, SeekOrigin.Begin);
            long length = inputStream.Length;

            GZipOutputStream gzipStream = new GZipOutputStream(outputStream);
            ((ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream)(gzipStream)).IsStreamOwner = false;

            double len  = length;
            double step = 100.0F;
            if (length > 0)
            {
                step = 100.0F / (double)length;
            }

            // write the data to the compressed stream
            using (BinaryWriter w = new BinaryWriter(gzipStream))
            {
                while (length > 0)
                {
                    int count = (int)Math.Min(length, CHUNK_SIZE);
                    count = inputStream.Read(buffer, 0, count);
                    if (count <= 0)
                        break; // reached end of data
                    w.Write(buffer, 0, count);

                    int percent  = (int)(((double)(len - (double)length)) * step);
                    ShowEvent(callback, LogNotificationType.DownloadPercent, originalFile, title, percent);

                    length -= count;
                }
            }
        }

        /// <summary>
        /// Static method to decompress but should only be called on a stream that has already been
        /// compressed by the compression engine
        /// </summary>
        /// <param name="inputStream">Source of packed data</param>
        /// <param name="outputStream">Where to write decompressed data to</param>
        internal static void DecompressStream(Stream inputStream, Stream outputStream)
        {
            Decompress(inputStream, outputStream);
        }

        internal static void DecompressStreamToFile(Stream inputStream,
                                                    FileStream outputStream,
                                                    long length)
        {
            GZipInputStream gzipStream = new GZipInputStream(inputStream);

            // read the data from the compressed stream
            using (BinaryReader reader = new BinaryReader(gzipStream))
            {
                const int kBufferSize = 4096;
                byte[] buffer = new byte[kBufferSize];

                while (length > 0)
                {
                    int readSize = 0;

                    try
                    {
                        readSize = reader.Read(buffer, 0, kBufferSize);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException("Invalid zip file: " + e.Message);
                    }

                    // EOF
                    if (readSize <= 0)
                        break; // reached end of data

                    outputStream.Write(buffer, 0, readSize);
                    length -= readSize;
                }
            }
            gzipStream.Close();
        }

        private static void Decompress(Stream inputStream, Stream outputStream)
        {
            int sizeRead = 0;

            GZipInputStream gzipStream = new GZipInputStream(inputStream);
            ((ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream)(gzipStream)).IsStreamOwner = false;

            // read the data from the compressed stream
            using (BinaryReader reader = new BinaryReader(gzipStream))
            {
                const int kBufferSize = 4096;
                byte[] buffer = new byte[kBufferSize];
                int readSize;

                do
                {
                    readSize = 0;

                    try
                    {
                        readSize = reader.Read(buffer, 0, kBufferSize);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException("Invalid zip file: " + e.Message);
                    }

                    // EOF
                    if (readSize <= 0)
                        break; // reached end of data

                    outputStream.Write(buffer, 0, readSize);
                    sizeRead += readSize;
                } while (readSize > 0);
            }
            gzipStream.Close();
        }

        private static void ShowEvent(LogNotificationMessageCallback callback,
                                      LogNotificationType eventType,
                                      string fileName,
                                      string message,
                                      int percent)
        {
            if (callback != null)
            {
                try
                {
                    callback(eventType, fileName, message, percent);
                }
                catch
                {
                    // ignore
                }
            }
        }
    }
}
