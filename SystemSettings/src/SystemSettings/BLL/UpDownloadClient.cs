/*
 * Moves files between the local disk and a web service through one shared static service client.
 * The upload methods first ask the service to create a blank file of the local file's length, then
 * send the bytes either in one buffer or in fixed-size chunks at increasing offsets, stopping at
 * the first reply other than "SUC". Each method except Download returns the service's reply text
 * or, if anything throws, the exception message, so callers read a status string instead of
 * catching. SaveUploadFilesInfo records a title and size, such as the size the tagged chunked
 * upload hands back by reference.
 */
using System;
using System.IO;//添加IO操作所属的命名空间



namespace SystemSettings.BLL
{
    /// <summary>
    /// 客户端的实现
    /// </summary>
    public class UpDownloadClient
    {
        /// <summary>
        /// Sends the whole file in a single UploadFileBytes call after CreateBlankFile, and returns
        /// the reply of that upload call.
        /// </summary>
        public static string UploadFile(string svrTag, string LocalFileName)
        {
            FileStream objFile = null;
            try
            {
                string strRes = string.Empty;
                string strFileName = Path.GetFileName(LocalFileName);
                // A missing or locked file throws here, and the catch below returns that
                // exception's message.
                objFile = new FileStream(LocalFileName, FileMode.Open);
                int intFileLength = (int)objFile.Length;
                oaWS.CreateBlankFile(svrTag, strFileName, intFileLength); //创建空白文件
                // The buffer holds the entire file, so memory use grows with the file size.
                byte[] buffer = new byte[objFile.Length];
                objFile.Read(buffer, 0, buffer.Length); //把文件读进缓冲区
                strRes = oaWS.UploadFileBytes(buffer); //写文件到服务端
                objFile.Close();
                return strRes;
            }
            catch (Exception ee)
            {
                // objFile is still null when the open itself failed, so the null-conditional call
                // skips Close.
                objFile?.Close();
                return ee.Message;
            }
        }

        /// <summary>
        /// 通过web service上传文件
        /// <para>分块上传大块文档</para>
        /// </summary>
        /// <param name="svrTag">服务端数据库映射的标识key</param>
        /// <param name="LocalFileName">本地文件全量路径名</param>
        /// <param name="ChunkSize">分块大小--- 单位 kb</param>
        /// <param name="FileSize">接收文件大小--- 单位 字节</param>
        /// <returns></returns>
        public static string UploadFileChunks(string svrTag, string LocalFileName, int ChunkSize,ref decimal FileSize)
        {
            FileStream objFile = null;
            try
            {
                string strRes = string.Empty;
                string strFileName = Path.GetFileName(LocalFileName);
                objFile = new FileStream(LocalFileName, FileMode.Open);
                int intFileLength = (int)objFile.Length;//文件大小 ---单位 字节
                // FileSize is set before anything is sent, so the caller gets the length even when
                // the upload later fails.
                FileSize = intFileLength;
                strRes = oaWS.CreateBlankFile(svrTag, strFileName, intFileLength); //创建服务端空白文件

                // ToUpper makes the "SUC" check case-insensitive; any other reply ends the upload
                // and is returned as is.
                if (strRes.ToUpper() != "SUC")
                {
                    objFile.Close();
                    return strRes;
                }

                //流文件块大小定义
                int ChunkBytes = ChunkSize * 1024;
                // The offset is the byte position within the server file, and the service places
                // each chunk there. With ChunkSize 64, ChunkBytes is 65536 and the chunks go to
                // offsets 0, 65536, 131072, and so on.
                int offset = 0;
                // chunkCalls counts the calls made here, and UploadFileChunkCallback lowers it.
                // Nothing shown in this class reads it.
                chunkCalls++;

                // Full chunks go out while at least one whole chunk remains. With ChunkSize 64 and
                // a 150000-byte file, the loop sends 65536 bytes at 0 and 65536 at 65536, leaving
                // 18928 for the tail.
                while (intFileLength >= ChunkBytes)
                {
                    byte[] buffer = new byte[ChunkBytes];
                    objFile.Read(buffer, 0, buffer.Length); //把文件读进缓冲区
                    strRes = oaWS.UploadFileChunkBytes(buffer, offset); //写文件到服务端
                    if (strRes.ToUpper() != "SUC")
                    {
                        break;
                    }
                    offset += ChunkBytes;
                    intFileLength -= ChunkBytes;

                    chunkCalls++;
                }
                // After a break strRes holds the failing reply; after a normal exit it holds "SUC"
                // from the last chunk or from CreateBlankFile.
                if (strRes.ToUpper() != "SUC")
                {
                    objFile.Close();
                    return strRes;
                }
                // An empty file, or one whose length is an exact multiple of ChunkBytes, skips
                // this tail, and "SUC" is returned.
                if (intFileLength > 0)
                {
                    byte[] buffer = new byte[intFileLength];
                    objFile.Read(buffer, 0, buffer.Length); //把文件读进缓冲区
                    strRes = oaWS.UploadFileChunkBytes(buffer, offset); //写文件到服务端

                    chunkCalls++;
                }

                objFile.Close();
                // The tail's reply is returned without a "SUC" check, so its failure text reaches
                // the caller directly.
                return strRes;
            }
            catch (Exception ee)
            {
                objFile?.Close();
                return ee.Message;
            }
        }

        /// <summary>
        /// A single client instance serves every static method here, including calls made from
        /// different threads.
        /// </summary>
        static WinOAWebService oaWS = new WinOAWebService();
        /// <summary>
        /// Starts at -1 and is never reset. Each chunked upload raises it once before sending and
        /// once per chunk, so the first three-chunk upload leaves it at 3.
        /// </summary>
        static int chunkCalls = -1;
        /// <summary>
        /// Ends an asynchronous chunk upload and lowers chunkCalls.
        /// </summary>
        static void UploadFileChunkCallback(IAsyncResult ar)
        {
            // The IAsyncResult must come from the matching Begin call on this same client.
            oaWS.EndUploadFileChunkBytes(ar);
            chunkCalls--;
        }

        public static void Download(string ServerSideFileName, string LocalFileName)
        {
            // The whole server file arrives in memory in one call, and no exception is caught
            // here, so errors reach the caller.
            byte[] buffer = oaWS.DownloadFileBytes(ServerSideFileName);
            // FileMode.Create overwrites any existing local file of that name.
            using (FileStream objFile = new FileStream(LocalFileName, FileMode.Create))
            {
                objFile.Write(buffer, 0, buffer.Length);
                objFile.Close();
            }
        }

        /// <summary>
        /// 保存上传文件的信息 
        /// </summary>
        /// <param name="SrvTag"></param>
        /// <param name="FileTitle"></param>
        /// <param name="FileSize"></param>
        /// <returns></returns>
        public static string SaveUploadFilesInfo(string SrvTag, string FileTitle, decimal FileSize)
        {
            try
            {
                // Returns the service reply, or the exception message when the call throws.
                return oaWS.SaveUploadFilesInfo(SrvTag, FileTitle, FileSize); //保存文件信息到服务端
            }
            catch (Exception ee)
            {
                return ee.Message;
            }
        }

        /// <summary>
        /// 通过web service上传文件 ---仅上传，服务器端不签字确认
        /// 分块上传大块文档
        /// </summary>
        /// <param name="LocalFileName">本地文件全量路径名</param>
        /// <returns></returns>
        public static string UploadFileChunks( string LocalFileName)
        {
            FileStream objFile = null;
            try
            {
                // Fixed at 1024 KB, so ChunkBytes is 1048576. A 2500000-byte file goes as 1048576
                // bytes at 0, 1048576 at 1048576 and 402848 at 2097152.
                int ChunkSize = 1024; //流文件块大小定义

                string strRes = string.Empty;
                string strFileName = Path.GetFileName(LocalFileName);
                objFile = new FileStream(LocalFileName, FileMode.Open);
                int intFileLength = (int)objFile.Length;
                // Unlike the tagged overload, only the file name and length are passed, and
                // FileSize is not reported back.
                strRes = oaWS.CreatePhysicalPathBlankFile( strFileName, intFileLength); //创建服务端空白文件

                if (strRes.ToUpper() != "SUC")
                {
                    objFile.Close();
                    return strRes;
                }

              
               //分块备用
               int ChunkBytes = ChunkSize * 1024;
                int offset = 0;
                chunkCalls++;

                // Same chunk loop, stop rule and tail handling as the tagged overload above,
                // sharing chunkCalls with it.
                while (intFileLength >= ChunkBytes)
                {
                    byte[] buffer = new byte[ChunkBytes];
                    objFile.Read(buffer, 0, buffer.Length); //把文件读进缓冲区
                    strRes = oaWS.UploadFileChunkBytes(buffer, offset); //写文件到服务端
                    if (strRes.ToUpper() != "SUC")
                    {
                        break;
                    }
                    offset += ChunkBytes;
                    intFileLength -= ChunkBytes;

                    chunkCalls++;
                }
                if (strRes.ToUpper() != "SUC")
                {
                    objFile.Close();
                    return strRes;
                }
                if (intFileLength > 0)
                {
                    byte[] buffer = new byte[intFileLength];
                    objFile.Read(buffer, 0, buffer.Length); //把文件读进缓冲区
                    strRes = oaWS.UploadFileChunkBytes(buffer, offset); //写文件到服务端

                    chunkCalls++;
                }

                objFile.Close();
                return strRes;
            }
            catch (Exception ee)
            {
                objFile?.Close();
                return ee.Message;
            }
        }
    }


}
