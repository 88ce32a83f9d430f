namespace ZalviTo
{
  using System;
  using System.IO;
  using System.Net;
  using System.Web;

	/// <summary>
	/// Universal-Method for Downloading Files via HTTP and FTP
	/// - it uses the the new Asynchronous Event-Callback Methods 
	/// - to download the file with calculated transfer perfomance
	/// </summary>
  public class NLWebDownloadAsync
  {
    /// <summary>
    /// Sent as credentials only for FTP URLs; HTTP requests are configured by
    /// NLWebDownload.updateWebRequest instead.
    /// </summary>
    public string UserName = string.Empty;
    public string Password = string.Empty;

    /// <summary>
    /// Sizes the read buffer once per download, but every BeginRead passes the current value as the
    /// count, so it must not be raised while a transfer is running.
    /// </summary>
    public int DownloadBufferSize = 64000;

    private string downloadFileName = string.Empty;
    /// <summary>
    /// These three are refreshed after every non-empty read, just before OnProgress fires, and keep
    /// their last values after completion or error.
    /// </summary>
    public double DownloadSpeedKbPerSec;
    public double DownloadPercentComplete;
    public int DownloadBytesReaded; //int.MaxValue = 2 147 483 647 Bytes = 2GB

    /// <summary>
    /// All three events are raised from the asynchronous callbacks, so handlers can run on a thread
    /// other than the one that called StartAsyncDownload.
    /// </summary>
    public event EventHandler OnTransferComplete;
    public event EventHandler OnProgress;
    /// <summary>
    /// The sender passed to OnError is the formatted error text, not this instance.
    /// </summary>
    public event EventHandler OnError;

    //Request State Container Classes
    internal abstract class WebRequestState
    {
      /// <summary>
      /// Running total over all reads of the current download; percentage and speed are computed
      /// from it.
      /// </summary>
      internal int bytesRead;
      /// <summary>
      /// Taken from ContentLength: the HTTP header, or the answer to the FTP SIZE command.
      /// </summary>
      internal long totalBytes;
      internal Stream streamResponse;
      internal byte[] bufferRead;
      internal Uri fileURI;
      /// <summary>
      /// "SIZE" for the first FTP request, then "RETR"; respCallback chooses its branch from this
      /// value.
      /// </summary>
      internal string FTPMethod;
      internal DateTime transferStart;
      private WebRequest _request;
      private WebResponse _response;
      internal virtual WebRequest request { get { return null; } set { _request = value; } }
      internal virtual WebResponse response { get { return null; } set { _response = value; } }

      internal WebRequestState(int buffSize)
      {
          this.bytesRead = 0;
          this.bufferRead = new byte[buffSize];
          this.streamResponse = null;
      }
    }

    internal class HttpWebRequestState : WebRequestState
    {
      HttpWebRequest _request = null;
      HttpWebResponse _response = null;

      /// <summary>
      /// The setter casts, so assigning a request or response of the other protocol throws
      /// InvalidCastException.
      /// </summary>
      internal override WebRequest request { get { return _request; } set { _request = (HttpWebRequest)value; } }
      internal override WebResponse response { get { return _response; } set { _response = (HttpWebResponse)value; } }

      internal HttpWebRequestState(int buffSize)
        : base(buffSize)
      {
      }
    }

    internal class FtpWebRequestState : WebRequestState
    {
      FtpWebRequest _request = null;
      FtpWebResponse _response = null;

      internal override WebRequest request { get { return _request; } set { _request = (FtpWebRequest)value; } }
      internal override WebResponse response { get { return _response; } set { _response = (FtpWebResponse)value; } }

      internal FtpWebRequestState(int buffSize) : base(buffSize) { }
    }

    /// <summary>
    /// Universal-Method for Downloading Files via HTTP and FTP
    /// </summary>
    /// <param name="url">ex: http://downloads.example/setup.msi</param>
    /// <param name="saveToFolder">ex: C:\Temp\Downloads</param>
    /// <param name="saveFileName">ex: ff.htm</param>
    /// <returns>empty string on success, otherwise the error message</returns>
    public string StartAsyncDownload(string url, string saveToFolder, string saveFileName = null)
    {
      string ret = string.Empty;
      if (string.IsNullOrEmpty(url))
      {
        ret = "[url] is required!";
        callError("StartAsyncDownload#208", null);
        return ret;
      }
      if (string.IsNullOrEmpty(saveToFolder))
      {
        ret = "[saveToFolder] is required!";
        callError("StartAsyncDownload#216", null);
        return ret;
      }

      if (string.IsNullOrEmpty(saveFileName))
      {
        int p = url.LastIndexOf("/");
        if (p == -1)
        {
          saveFileName = "noname";
        }
        saveFileName = url.Remove(0, p + 1);
      }
      // Only the path is fixed here; the file itself is created on the first write.
      downloadFileName = NLTexts.PathCombine(saveToFolder, saveFileName);

      try
      {
          //Create the "Initial Request" object
          WebRequest request = null;
          WebRequestState rs = null;

          // A relative or malformed URL throws here and ends in the catch below, which returns the
          // exception message.
          Uri fileURI = new Uri(url);

          //HTTP
          if (fileURI.Scheme == Uri.UriSchemeHttp)
          {
              request = (HttpWebRequest)WebRequest.Create(fileURI);
              NLWebDownload.updateWebRequest(request as HttpWebRequest);
              rs = new HttpWebRequestState(this.DownloadBufferSize);
              rs.request = request;
          }

          //FTP 	
          if (fileURI.Scheme == Uri.UriSchemeFtp)
          {
              request = (FtpWebRequest)WebRequest.Create(fileURI);
              request.Credentials = new NetworkCredential(this.UserName, this.Password);
              rs = new FtpWebRequestState(this.DownloadBufferSize);
              // FTP takes two requests: SIZE to learn the length, then RETR for the data, which is
              // issued from respCallback.
              rs.FTPMethod = "SIZE";
              //FTP Server doesnt close connection
              ((FtpWebRequest)request).KeepAlive = false;

              //SIZE tells FTP Server that we like to get the size of that file
              ((FtpWebRequest)request).Method = "SIZE";

              rs.request = request;
          }

          //Ready to make the Async Call
          if (request != null)
          {
              rs.fileURI = fileURI;
              // Set before the first request, so the measured speed includes connection time and,
              // for FTP, the SIZE round trip.
              rs.transferStart = DateTime.Now;
              // Returns at once; an empty return value only means the request was started, and the
              // outcome arrives through the events.
              IAsyncResult r = request.BeginGetResponse(new AsyncCallback(respCallback), rs);
          }
          else
          {
              ret = "No scheme found!";
              callError("AsyncDownload#234: No scheme found!", null);
          }
      }
      catch (Exception ex)
      {
          callError("AsyncDownload#252", ex);
          ret = ex.Message;
      }
      return ret;
    }

    private void respCallback(IAsyncResult asyncResult)
    {
      try
      {
        //Get the RequestState object from AsyncResult
        WebRequestState rs = (WebRequestState)asyncResult.AsyncState;
        WebRequest request = rs.request;
        if (rs.fileURI.Scheme == Uri.UriSchemeHttp)
        {
          //Get the Response Object from the Request
          HttpWebResponse webResponse = (HttpWebResponse)request.EndGetResponse(asyncResult);

          //Store Response Object in RS
          rs.response = webResponse;

          //Save some HTTP-Response-Settings
          string webStatusMessage = webResponse.StatusDescription;

          //Get the Filesize from Header
          rs.totalBytes = rs.response.ContentLength;
          string webContentLenght = webResponse.ContentLength.ToString();
        }
        else if ((rs.fileURI.Scheme == Uri.UriSchemeFtp) && (rs.FTPMethod == "SIZE"))
        {
          //Get the Response Object from the Request
          FtpWebResponse webResponse = (FtpWebResponse)request.EndGetResponse(asyncResult);

          //Save some FTP-Response-Settings
          string webStatusMessage = webResponse.StatusDescription;

          //Get the Filesize from Header
          rs.totalBytes = webResponse.ContentLength;
          string webContentLenght = webResponse.ContentLength.ToString();
        }
        else if ((rs.fileURI.Scheme == Uri.UriSchemeFtp) && (rs.FTPMethod == "RETR"))
        {
          //Get the Response Object from the Request
          FtpWebResponse webResponse = (FtpWebResponse)request.EndGetResponse(asyncResult);
          //Store Response Object in RS
          rs.response = webResponse;
        }
        else
        {
          throw new ApplicationException("Unexpected URI");
        }

        //we have to make one additional step for FTP
        if ((rs.fileURI.Scheme == Uri.UriSchemeFtp) && (rs.FTPMethod == "SIZE"))
        {
          FtpWebRequest ftpReq = (FtpWebRequest)WebRequest.Create(rs.fileURI);
          ftpReq.Credentials = request.Credentials;
          ftpReq.UseBinary = true;          //default=ASCII
          ftpReq.KeepAlive = true;
          ftpReq.Method = "RETR";           //Retrieve Binary

          rs.request = ftpReq;
          // Must be set before BeginGetResponse, because the callback can run before that call
          // returns.
          rs.FTPMethod = "RETR";

          IAsyncResult r = ftpReq.BeginGetResponse(new AsyncCallback(respCallback), rs);
        }
        else
        {
          //Assign the Response Stream from the Response Object to RequestState Object
          Stream responseStream = rs.response.GetResponseStream();
          rs.streamResponse = responseStream;
          IAsyncResult r = responseStream.BeginRead(rs.bufferRead, 0, this.DownloadBufferSize, new AsyncCallback(readCallback), rs);
        }
      }
      catch (Exception ex)
      {
        callError("respCallback#344", ex);
      }
    }

    private void readCallback(IAsyncResult asyncResult)
    {
      try
      {
        WebRequestState rs = (WebRequestState)asyncResult.AsyncState;
        Stream responseStream = rs.streamResponse;
        int bytesRead = responseStream.EndRead(asyncResult);

        //Write TempBlock to FileStream
        writeToFile(rs.bufferRead, bytesRead);

        if (bytesRead > 0)
        {
          rs.bytesRead += bytesRead;
          double pctDone = ((double)rs.bytesRead / (double)rs.totalBytes) * 100;

          //Calculate Download Speed and Response time in Secs
          TimeSpan ts = DateTime.Now - rs.transferStart;
          double downloadTime = (double)(ts.TotalMilliseconds);
          // KB/s = (bytes/1024) / (ms/1000); e.g. 512000 bytes in 2000 ms gives 512000 / 2048 =
          // 250.
          double downloadSpeed = (double)((rs.bytesRead) / (downloadTime * 1024 / 1000));

          this.DownloadSpeedKbPerSec = downloadSpeed;
          this.DownloadPercentComplete = pctDone;
          this.DownloadBytesReaded = rs.bytesRead;
          if (this.OnProgress != null)
            this.OnProgress(this, EventArgs.Empty);

          // The next read is started only from inside this callback, so reads never overlap and
          // the single buffer and file stream are never used by two reads at once.
          IAsyncResult r = responseStream.BeginRead(rs.bufferRead, 0, this.DownloadBufferSize, new AsyncCallback(readCallback), rs);
        }
        else
        {
          //Close down the response stream
          responseStream.Close();
          rs.response.Close();
          if (fsFile != null)
            fsFile.Close();
          // Cleared so that the next download on this instance opens a new file.
          fsFile = null;

          if (this.OnTransferComplete != null)
            this.OnTransferComplete(this, EventArgs.Empty);
        }
      }
      catch (Exception ex)
      {
        // AsyncState is read again because rs is out of scope here; whatever was opened is closed
        // before the error is reported.
        WebRequestState rsErr = asyncResult.AsyncState as WebRequestState;
        if (rsErr != null)
        {
          if (rsErr.streamResponse != null)
            rsErr.streamResponse.Close();
          if (rsErr.response != null)
            rsErr.response.Close();
        }
        if (fsFile != null)
          fsFile.Close();
        fsFile = null;
        callError("readCallback#399", ex);
      }
    }

    /// <summary>
    /// One file stream per instance, so an instance handles one download at a time.
    /// </summary>
    private FileStream fsFile = null;
    private void writeToFile(byte[] data, int dataLen)
    {
      // With no target path the data is read but discarded.
      if (string.IsNullOrEmpty(this.downloadFileName))
        return;
      if (fsFile == null)
      {
        // FileMode.Create truncates an existing file of the same name.
        fsFile = new FileStream(this.downloadFileName, FileMode.Create, FileAccess.Write);
      }
      fsFile.Write(data, 0, dataLen);
    }

    private void callError(string code, Exception ex)
    {
      string err = string.Format("{0}: {1}", code, NLExcepts.GetExceptionString(ex));
      if (this.OnError != null)
        this.OnError(err, EventArgs.Empty);
    }


  }
}
