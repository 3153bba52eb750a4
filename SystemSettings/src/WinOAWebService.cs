/*
 * Wraps one SOAP operation per public method. Each call hands its method name and arguments to
 * Invoke and returns the first element of the reply array, cast to the expected type. Session
 * state lives in this instance's CookieContainer, so the blank-file call and the writes after it
 * must go through the same object. The CompletedEventArgs types only pass exception, cancellation
 * and user state on to their base class.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;

/// <summary>
/// OA 文件服务的 SOAP 客户端。地址来自配置 appSettings 的 WinOAWebServiceUrl；服务以会话
/// (Cookie)记住 CreateBlankFile 建立的文件，之后的分块写入该文件。成功时回答 "SUC"。
/// </summary>
[WebServiceBinding(Name = "WinOAWebServiceSoap", Namespace = "http://tempuri.org/")]
public class WinOAWebService : SoapHttpClientProtocol
{
    /// <summary>
    /// Read before the base constructor runs: under Mono that constructor can switch the process to the
    /// web configuration, after which this program's appSettings are no longer seen.
    /// </summary>
    private readonly string configuredUrl = ConfigurationManager.AppSettings["WinOAWebServiceUrl"];

    public WinOAWebService()
    {
        // A missing WinOAWebServiceUrl key leaves Url null.
        Url = configuredUrl;
        // Each instance gets its own container, so a new instance starts a new server session.
        CookieContainer = new CookieContainer();
    }

    [SoapDocumentMethod("http://tempuri.org/CreateBlankFile", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
    public string CreateBlankFile(string svrTag, string fileName, int length)
    {
        // Invoke finds the operation through the calling method's name and its SoapDocumentMethod
        // attribute, so the array order must match the parameter order, and renaming the method
        // breaks the request.
        return (string)Invoke("CreateBlankFile", new object[] { svrTag, fileName, length })[0];
    }

    [SoapDocumentMethod("http://tempuri.org/CreatePhysicalPathBlankFile", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
    public string CreatePhysicalPathBlankFile(string fileName, int length)
    {
        // Unlike CreateBlankFile, this takes no svrTag; the file name goes to the service as
        // given.
        return (string)Invoke("CreatePhysicalPathBlankFile", new object[] { fileName, length })[0];
    }

    [SoapDocumentMethod("http://tempuri.org/UploadFileBytes", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
    public string UploadFileBytes(byte[] data)
    {
        // The whole byte array travels in one request.
        return (string)Invoke("UploadFileBytes", new object[] { data })[0];
    }

    [SoapDocumentMethod("http://tempuri.org/UploadFileChunkBytes", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
    public string UploadFileChunkBytes(byte[] data, int offset)
    {
        return (string)Invoke("UploadFileChunkBytes", new object[] { data, offset })[0];
    }

    /// <summary>
    /// Completes an asynchronous UploadFileChunkBytes call begun through BeginInvoke; the first
    /// element of the result is the reply string.
    /// </summary>
    public string EndUploadFileChunkBytes(IAsyncResult asyncResult)
    {
        return (string)EndInvoke(asyncResult)[0];
    }

    [SoapDocumentMethod("http://tempuri.org/DownloadFileBytes", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
    public byte[] DownloadFileBytes(string serverFileName)
    {
        // The whole server file arrives as one array held in memory.
        return (byte[])Invoke("DownloadFileBytes", new object[] { serverFileName })[0];
    }

    [SoapDocumentMethod("http://tempuri.org/SaveUploadFilesInfo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
    public string SaveUploadFilesInfo(string srvTag, string fileTitle, decimal fileSize)
    {
        return (string)Invoke("SaveUploadFilesInfo", new object[] { srvTag, fileTitle, fileSize })[0];
    }
}

/// <summary>
/// 各操作异步完成时的事件参数(本程序只同步调用)
/// </summary>
public class CreateBlankFileCompletedEventArgs : AsyncCompletedEventArgs
{
    /// <summary>
    /// The constructors are internal, so only this assembly creates these arguments, and none of
    /// them exposes a result value.
    /// </summary>
    internal CreateBlankFileCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
}

public class CreatePhysicalPathBlankFileCompletedEventArgs : AsyncCompletedEventArgs
{
    internal CreatePhysicalPathBlankFileCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
}

public class DownloadFileBytesCompletedEventArgs : AsyncCompletedEventArgs
{
    internal DownloadFileBytesCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
}

public class GetSrvStatusCompletedEventArgs : AsyncCompletedEventArgs
{
    internal GetSrvStatusCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
}

public class SaveUploadFilesInfoCompletedEventArgs : AsyncCompletedEventArgs
{
    internal SaveUploadFilesInfoCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
}

public class UploadFileBytesCompletedEventArgs : AsyncCompletedEventArgs
{
    internal UploadFileBytesCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
}

public class UploadFileChunkBytesCompletedEventArgs : AsyncCompletedEventArgs
{
    internal UploadFileChunkBytesCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
}
