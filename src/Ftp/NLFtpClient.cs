/*
 * Wraps FtpWebRequest to upload, download, delete, rename, list and inspect files on one FTP host,
 * with the host, account and base folders kept in fields. Uploads and downloads can run
 * synchronously or on a BackgroundWorker; both paths share the same private transfer routines, the
 * __remoteFile/__localFile fields and the byte counters that the progress members read. Each
 * command clears last_exception first, records the formatted exception text on failure, and
 * updates is_connected. Results come back as an empty string for success or the error text;
 * uploads and downloads also raise the success, failure and progress events.
 */
using System;
using System.Net;
using System.IO;
using System.ComponentModel;

namespace ZalviTo.Ftp
{
    /// <summary>
    ///  FTP 서버 다운로드/업로드 파일 (sender, ars, log)
    /// </summary>
    public class NLFtpClient : IDisposable
    {
        #region -- Property --        
        /// <summary>
        /// Set only by updateConnected, so it shows whether the most recent command that reports
        /// its outcome got a response. SetFtpClient resets it to false.
        /// </summary>
        public bool IsSuccessfullyConnected
        {
            get { return is_connected; }
        }

        /// <summary>
        /// Holds null from the constructor until the first ClearLastException, which sets it to an
        /// empty string. After that it is empty for a clean command or the NLExcepts-formatted text
        /// of the last failure.
        /// </summary>
        public string GetLastException
        {
            get { return last_exception; }
        }

        public bool IsReadyForConnection
        {
            // Only checks that a host string is set; account and folders are not looked at.
            get { return !string.IsNullOrEmpty(host); }
        }

        public void ClearLastException()
        {
            last_exception = string.Empty;
        }

        /// <summary>
        /// Uses integer division, so the fraction is dropped: 1,500,999 bytes with HowBytesInKb =
        /// 1000 gives 1500. HowBytesInKb must not be zero.
        /// </summary>
        public int GetTotalKb
        {
            get { return (int)(total_bytes / HowBytesInKb); }
        }

        /// <summary>
        /// Same division as GetTotalKb, applied to the bytes copied so far in the current transfer.
        /// </summary>
        public int GetProgressKb
        {
            get { return (int)(progress_bytes / HowBytesInKb); }
        }

        /// <summary> return "1.23 Mb / 34.56 Mb" </summary>
        public string GetProgressText(string format = "{0} / {1}")
        {
            // Both counters are cast to uint before NLTexts.GetAutoBytes formats them with one
            // decimal place. The format string takes the progress value as {0} and the total as
            // {1}.
            return string.Format(format, NLTexts.GetAutoBytes((uint)progress_bytes, 1), NLTexts.GetAutoBytes((uint)total_bytes, 1));
        }

        #endregion


        #region -- Variable --

        // Buffer를 키우면 속도는 빨라지나, 바이트가 짤리는 간격이 커진다.
        // 키울수록 show Progress 숫자 점프폭 커짐
        public int BufferSize = 16384;  //get, set
        /// <summary>
        /// Used only as the divisor in GetTotalKb and GetProgressKb. Setting it to 1024 gives
        /// binary kilobytes.
        /// </summary>
        public int HowBytesInKb = 1000;  // size는 바이트. KB 계산시 몇키이트가 1KB인지. get, set
        // switch =========================================
        private string host;
        /// <summary>
        /// Both user and pass must be non-empty for createCreds to build credentials; otherwise
        /// requests carry none.
        /// </summary>
        private string user;
        private string pass;
        /// <summary>
        /// Base folders that updatePath joins in front of every local or remote path. Null leaves
        /// the paths unchanged.
        /// </summary>
        private string local_folder;
        private string remote_folder;
        /// <summary>
        /// Written by every command on failure and read back by GetLastException and the
        /// OnFtpPrepared sender.
        /// </summary>
        private string last_exception;
        /// <summary>
        /// The transfer worker. startBgWorker creates a new one for each async upload or download.
        /// reportProgress checks its busy state to decide whether to report.
        /// </summary>
        private BackgroundWorker bgw;
        /// <summary>
        /// Created once and reused for the background reachability check in PrepareFtpOnBackground.
        /// </summary>
        private BackgroundWorker bgw_prepare;
        private bool is_connected; // send/download/delete/rename/createDir/get..
        // internal temp ==================================
        private string __remoteFile;
        /// <summary>
        /// Argument slots for the current transfer. The public methods fill them before the worker
        /// starts, because the worker reads only these fields, and updatePath overwrites them with
        /// the combined full path.
        /// </summary>
        private string __localFile;
        /// <summary>
        /// The directory argument for __getDirectoryListSimple, set by GetDirectoryListSimple.
        /// </summary>
        private string __directory;
        private string __prepare_ftp;
        private string __check_root_ftp;
        /// <summary>
        /// The last percentage computed by startProgress or setProgress, kept for reportProgress.
        /// </summary>
        private int __progress;
        private int __progress_last_call; // OnFtpProgress 가 너무 많이 불려서 값이 동일하면 재처리 안하도록
        /// <summary>
        /// Both counters are reset at the start of each upload or download. The Kb and text
        /// properties read them, including from other threads while a worker runs.
        /// </summary>
        private long total_bytes; // ftp 전체 오픈 사이즈
        private long progress_bytes; // ftp progress value
        #endregion

        // events
        #region -- Event --
        public event EventHandler OnFtpSuccessfullyEnd;
        /// <summary>
        /// Raised from the transfer routines with the error text as the sender. For async transfers
        /// it fires on the worker thread.
        /// </summary>
        public event EventHandler OnFtpFailed;
        /// <summary>
        /// Raised with the boxed percentage as the sender. Repeated identical values are skipped.
        /// </summary>
        public event EventHandler OnFtpProgress;
        /// <summary>
        /// Raised from the prepare worker thread with last_exception as the sender; an empty string
        /// means the listing succeeded.
        /// </summary>
        public event EventHandler OnFtpPrepared;
        #endregion


        // Contructor -----------------------------------------------
        #region -- Constructor --

        /// <summary> buffer size : 16KB (16384) </summary>
        public NLFtpClient(string hostIP, string userName, string password, int bufferSize = 16384)
        {
            // SetFtpClient runs first so the account fields and is_connected are set before the
            // buffer size.
            SetFtpClient(hostIP, userName, password);
            BufferSize = bufferSize;
            last_exception = null;
        }

        /// <summary>
        ///  멀티 FTP 전송일때 계정 바꾸기
        /// </summary>
        public void SetFtpClient(string hostIP, string userName, string password)
        {
            // Changes only the account. The base folders and any running worker are left as they
            // are.
            host = hostIP;
            user = userName;
            pass = password;
            is_connected = false;
        }

        /// <summary>
        /// ftp의 최초 ip가 연결되는지만 확인. (백그라운드에서)
        /// 접속 비번이 정확치 않음.  ot 최초들어가는 폴더에 파일이 없음
        /// 기타 오류 .. 리턴에 오류 전환
        /// </summary>
        public bool PrepareFtpOnBackground(string checkRootFolder = null)
        {
            // 호스트 주소 끝에 "/"가 없을 때 GetDirectoryListSimple("/"); 하면 content_length가 없다고 나옴.
            // 호스트 주소를 올바르게 해줘서 질의 하면 된다.
            // 더이상 상위로 갈데가 없을때 질의 하면 예외가 나는거 같다.
            // 그래서 만든 함수

            // 추가. 2011-05-23
            // 부모 host 디렉토리를 잘못설정하면 프리즈한다.
            // 증상 : 에러 메세지 뜨고, 프로그램 종료안되고
            // 원인 : FTP 서버 접속. 소스상으로 "/" GetDirectory를 조사하는데 에러가 나야하나
            // 에러가 안남.
            // 해결책 : background처리해서, 무응답시 체크후, 종료시키는걸 추가.
            __prepare_ftp = host;
            // A check already in progress makes this call return false without starting a second
            // one.
            if (bgw_prepare != null && bgw_prepare.IsBusy)
            {
                return false;
            }

            __check_root_ftp = checkRootFolder;
            if (bgw_prepare == null) {
                bgw_prepare = new BackgroundWorker();
                bgw_prepare.WorkerSupportsCancellation = true;
                bgw_prepare.DoWork += bgw_prepare_DoWork;
            }
            bgw_prepare.RunWorkerAsync();
            return true;
        }

        /// <summary>
        /// Runs on the worker thread. ClearLastException makes sure the value passed to
        /// OnFtpPrepared reflects only this listing. A null folder lists remote_folder itself,
        /// because updatePath turns it into an empty string.
        /// </summary>
        void bgw_prepare_DoWork(object sender, DoWorkEventArgs e)
        {
            ClearLastException();
            GetDirectoryListSimple(__check_root_ftp);
            if (OnFtpPrepared != null) OnFtpPrepared(GetLastException, EventArgs.Empty);
        }

        /// <summary>
        /// Only sends a cancellation request to a running prepare worker; an idle or never-created
        /// worker is ignored.
        /// </summary>
        private void cancelPreparingFtp()
        {
            if (bgw_prepare == null) return;
            if (bgw_prepare.IsBusy == false) return;
            bgw_prepare.CancelAsync();
        }


        /// <summary>
        /// Waits only for the transfer worker, through NLWinForms.WaitForBackgroundWorker. Returns
        /// at once when no transfer is running.
        /// </summary>
        public void WaitForAsyncOperation()
        {
            if (bgw == null) return;
            if (bgw.IsBusy == false) return;
            NLWinForms.WaitForBackgroundWorker(null, bgw, 50, 0);
        }

        /// <summary>
        ///  ftp의 기준디렉토리 (파일 업로드/다운하는 기준 디렉토리)
        /// </summary>
        public bool SetFtp_RemoteRootFolder(string folder)
        {
            // Cleared first, so an empty or null argument leaves no base folder and returns false.
            remote_folder = null;
            if (string.IsNullOrEmpty(folder))
                return false;
            remote_folder = folder;
            return true;
        }

        /// <summary>
        /// Same rule as the remote folder: empty input clears the base folder and returns false.
        /// </summary>
        public bool SetFtp_LocalFolder(string folder)
        {
            local_folder = null;
            if (string.IsNullOrEmpty(folder))
                return false;
            local_folder = folder;
            return true;
        }


        #endregion


        #region -- Assist --
        /// <summary>
        /// Called only from bgw_DoWork, so for async transfers it runs on the worker thread.
        /// </summary>
        private void call_OnFtpSuccessfullyEnd(string result)
        {
            if (OnFtpSuccessfullyEnd == null) return;
            // Here the sender is the result string, always empty: the event fires only on success.
            OnFtpSuccessfullyEnd(result, EventArgs.Empty);
        }
        /// <summary>
        /// Skips a percent equal to the previous one. For example, a 1,000,000-byte file read in
        /// 16384-byte chunks gives 1, 3, 4, 6…, and 100 is passed only once even though it may be
        /// reported twice.
        /// </summary>
        private void call_OnFtpProgress(int percent)
        {
            if (OnFtpProgress == null) return;
            if (percent == __progress_last_call) return; // 〓〓 20110509 많이 불려서 중복처리 하지 않게
            __progress_last_call = percent;
            OnFtpProgress(percent, EventArgs.Empty);
        }
        /// <summary>
        /// Unlike the success event, this one carries the formatted error text as the sender.
        /// </summary>
        private void call_OnFtpFailed(string exception)
        {
            if (OnFtpFailed == null) return;
            OnFtpFailed(exception, EventArgs.Empty);
        }


        /// <summary>
        /// An empty user or an empty password makes the request go without credentials.
        /// </summary>
        private NetworkCredential createCreds() {
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass))
                return null; // 익명으로
            return new NetworkCredential(user, pass);
        }
        /// <summary>
        ///  상대폴더 + 파일명 합치기
        ///  folder가 null이면 그냥 원본 리턴
        ///  remote = true일때, 처리 1019870->2010-09-01_1019870_cmd25.ars/ 문제 방지
        /// </summary> 
        private void updatePath(string folder, ref string file, bool is_remote)
        {
            // An empty or null file is turned into an empty string so the combine still yields the
            // folder itself. With no folder the file is returned as given. For remote paths,
            // backslashes become slashes and doubled slashes are collapsed, so "up\\x.ars" becomes
            // "up/x.ars".
            if (string.IsNullOrEmpty(file))
                file = string.Empty;

            if (string.IsNullOrEmpty(folder))
                return;
            file = NLTexts.PathsCombine(folder, file);
            if (is_remote) 
                file = file.Replace("\\", "/").Replace("//","/"); // ftp용
        }
        /// <summary>
        /// Every command builds its request here, so each request gets the same credential, binary,
        /// passive and keep-alive settings. The request URL comes from NLTexts.PathWebCombine(host,
        /// file).
        /// </summary>
        private FtpWebRequest prepareFtpWebRequest(string file, string method, 
            bool use_binary = true, bool use_passive = true, bool keep_alive = true) {
            cancelPreparingFtp(); // ftp 관련 비동기 처리가 있을수 있으니..
            FtpWebRequest req = (FtpWebRequest)FtpWebRequest.Create(NLTexts.PathWebCombine(host, file, false));
            req.Credentials = createCreds();
            req.UseBinary = use_binary;
            req.UsePassive = use_passive;
            req.KeepAlive = keep_alive;
            req.Method = method;
            return req;
        }
        /// <summary>
        /// Closes whatever is non-null: the response first, then the network stream, the local file
        /// and the reader. The null checks let callers pass only what they opened.
        /// </summary>
        private void dispose(FtpWebResponse ftpResponse, Stream ftpStream, FileStream fileStream, StreamReader ftpReader = null)
        {
            if(ftpResponse != null) {
                ftpResponse.Close();
                ftpResponse = null;
            }
            if(ftpStream != null) {
                ftpStream.Close();
                ftpStream.Dispose();
            }
            if(fileStream != null) {
                fileStream.Close();
                fileStream.Dispose();
            }
            if(ftpReader != null) {
                ftpReader.Close();
                ftpReader.Dispose();
            }
        }
        /// <summary>
        /// A null exception marks success; any exception sets the flag to false.
        /// </summary>
        private void updateConnected(Exception ex) {
            is_connected = true;
            if (ex != null) is_connected = false;
        }

        #endregion


        #region -- FtpEvent BackgroundWork --
        /// <summary>
        /// Refuses to start while the previous transfer is busy. Otherwise it disposes the old
        /// worker and starts a fresh one with the FTP method name as the argument, which bgw_DoWork
        /// switches on.
        /// </summary>
        private bool startBgWorker(string ftp_method) {
            if (bgw != null) {
                if (bgw.IsBusy) return false;
                bgw.Dispose();
            }

            bgw = new BackgroundWorker();
            bgw.WorkerReportsProgress = true;
            bgw.DoWork += bgw_DoWork;
            bgw.ProgressChanged += bgw_ProgressChanged;
            bgw.RunWorkerAsync(ftp_method);
            return true;
        }

        /// <summary>
        /// BackgroundWorker raises this through the context captured at RunWorkerAsync, so a UI
        /// thread caller gets progress on its own thread.
        /// </summary>
        void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            call_OnFtpProgress(e.ProgressPercentage);
        }

        void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            string result = string.Empty;
            // Only "STOR" and "RETR" are mapped; any other argument leaves result empty.
            switch((string)e.Argument) {
                case "STOR"   : result = __uploadFile();   break;
                case "RETR"  : result = __downloadFile(); break;
            }
            // A non-empty result means the routine already raised OnFtpFailed, so only the success
            // case is announced here.
            if (string.IsNullOrEmpty(result)) call_OnFtpSuccessfullyEnd(result);
        }

        /// <summary>
        /// Resets the percentage to zero at the start of a transfer.
        /// </summary>
        private void startProgress()
        {
            __progress = 0;
            reportProgress();
        }

        private void setProgress(int percent)
        {
            __progress = percent;
            reportProgress();
        }

        /// <summary>
        /// Example: 16384 bytes sent of 1,000,000 gives 16384 × 100 / 1,000,000 = 1.6384, truncated
        /// to 1. The float multiply keeps the fraction until the cast.
        /// </summary>
        private void setProgress(long sended, long total) {
            __progress = (int)((sended * 100f) / total);
            reportProgress();
        }

        private void reportProgress()
        {
            // For synchronous calls there is no busy worker, so no progress event is raised and
            // only the counters move.
            if (bgw == null || !bgw.IsBusy) return; // 동기 호출시에는 진행률 보고 생략
            bgw.ReportProgress(__progress);
        }
        #endregion


        #region -- FTP Command Downloading --
        /// <summary>
        /// Runs on the caller's thread and returns an empty string on success or the error text.
        /// </summary>
        public string DownloadFile(string remoteFile, string localFile)
        {
            __remoteFile = remoteFile;
            __localFile = localFile;
            return __downloadFile();
        }

        /// <summary>
        /// Returns immediately; the outcome arrives through OnFtpSuccessfullyEnd or OnFtpFailed.
        /// </summary>
        public void DownloadFileAsync(string remoteFile, string localFile)
        {
            __remoteFile = remoteFile;
            __localFile = localFile;
            startBgWorker("RETR");
        }

        /// <summary>
        /// Opens the download stream, creates the local file, then copies in BufferSize chunks
        /// while updating progress_bytes and the percentage. Errors during the copy are handled by
        /// the inner catch, which disposes and returns at once. Errors before that fall to the
        /// outer catch, and the shared dispose at the end closes what was opened.
        /// </summary>
        private string __downloadFile() {
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            Stream ftpStream = null;
            FileStream fileStream = null;
            string result = string.Empty;

            try {
                // remoteFileBackup keeps the path before updatePath adds remote_folder, because
                // GetFileSize adds remote_folder again itself.
                startProgress();
                // 원격 파일 시스템의 전체 폴더 사이즈 체크.
                string remoteFileBackup = __remoteFile;

                // infomation: detail path set
                updatePath(remote_folder, ref __remoteFile, true);
                // After these calls __remoteFile and __localFile hold the full combined paths.
                updatePath(local_folder, ref __localFile, false);

                // Get the FTP server's response for ftp request
                ftpResponse = (FtpWebResponse)prepareFtpWebRequest(__remoteFile, WebRequestMethods.Ftp.DownloadFile).GetResponse();
                ftpStream = ftpResponse.GetResponseStream();
                // FileMode.Create overwrites an existing local file of the same name.
                fileStream = new FileStream(__localFile, FileMode.Create, FileAccess.Write);
                // The size query below is a separate request. It also resets last_exception and
                // updates is_connected, which is why those are not set again after the copy.
                byte[] bytes = new byte[BufferSize];

                //// FTP 서버의 파일 읽기 시작, 스트림에 쓰기 시작
                total_bytes = GetFileSize(remoteFileBackup);
                progress_bytes = 0;
                // The first read happens before the loop so a zero-byte stream skips the loop and
                // goes straight to 100 percent.
                int available = ftpStream.Read(bytes, 0, BufferSize);
                try {
                    while (available > 0) {
                        fileStream.Write(bytes, 0, available);
                        progress_bytes += available;
                        setProgress(progress_bytes, total_bytes);
                        available = ftpStream.Read(bytes, 0, BufferSize);
                    }
                    // Forces a final 100 report even if the rounded percentage stopped short of
                    // it.
                    setProgress(100);
                }
                catch (Exception ex2) {
                    last_exception = NLExcepts.GetExceptionString(ex2);
                    call_OnFtpFailed(last_exception);
                    // Closes the response and both streams before returning after a failure while
                    // copying.
                    dispose(ftpResponse, ftpStream, fileStream);
                    // Returning here skips the dispose at the end, so the streams are closed only
                    // once.
                    return last_exception;
                }
            }
            catch (Exception ex) {
                // Reached for failures before the copy loop, such as a refused connection or a
                // local path that cannot be created.
                last_exception = NLExcepts.GetExceptionString(ex);
                call_OnFtpFailed(last_exception);
                result = last_exception;
            }

            // Runs for both success and outer failure; only the inner catch takes the early
            // return.
            dispose(ftpResponse, ftpStream, fileStream);
            return result;
        }
        #endregion

        // upload 시, stream 닫에러 => 부모가 NLMultiFtpClient일때 -> error 내면서 두번째 돌던게 이거때문. catch에서 여기로 빠지는 스트림은 이미 정리가 되어있기 때문에 finally로 지우면 안된다.
        #region -- FTP Command Uploading --
        public string UploadFile(string localFile, string remoteFile)
        {
            // Note the argument order: local first, then remote, the opposite of DownloadFile.
            __remoteFile = remoteFile;
            __localFile = localFile;
            return __uploadFile();
        }

        /// <summary>
        /// Like DownloadFileAsync, it returns at once and reports through the events.
        /// </summary>
        public void UploadFileAsync(string localFile, string remoteFile)
        {
            __remoteFile = remoteFile;
            __localFile = localFile;
            startBgWorker("STOR");
        }

        /// <summary>
        /// Opens the local file before the FTP request, so a missing local file fails without
        /// contacting the server. It then writes BufferSize chunks to the request stream and
        /// updates is_connected on the outcome. No response object is fetched, so ftpResponse stays
        /// null when passed to dispose.
        /// </summary>
        private string __uploadFile()
        {
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            Stream ftpStream = null;
            FileStream fileStream = null;
            string result = string.Empty;
            try {
                startProgress();
                // infomation: detail path set
                updatePath(remote_folder, ref __remoteFile, true);
                updatePath(local_folder, ref __localFile, false);
                // Opened read-only with FileMode.Open, so the file must already exist.
                fileStream = new FileStream(__localFile, FileMode.Open, FileAccess.Read);
                // GetRequestStream opens the data connection for the STOR command.
                ftpStream = prepareFtpWebRequest(__remoteFile, WebRequestMethods.Ftp.UploadFile).GetRequestStream();
                fileStream.Position = 0;
                byte[] bytes = new byte[BufferSize];
                // The first chunk is read before the length is recorded. The loop starts from this
                // chunk, so no data is lost.
                int available = fileStream.Read(bytes, 0, BufferSize);
                // The local file length is the total, so progress does not depend on any server
                // reply.
                total_bytes = fileStream.Length; // 20130326. ping 실패시1/2까지 하다가 멈추는 현상 때문. 기존 GetFileSize 보내던 것을 해당 파일의 사이즈로 보내도록 수정.
                progress_bytes = 0;
                try
                {
                    // Each pass writes the chunk already read, then reads the next one. A read of
                    // zero ends the loop.
                    while (available > 0)
                    {
                        ftpStream.Write(bytes, 0, available);
                        progress_bytes += available;
                        setProgress(progress_bytes, total_bytes);
                        available = fileStream.Read(bytes, 0, BufferSize);
                    }
                    setProgress(100);
                }
                catch (Exception ex2) {
                    // Disposes and returns here, so the dispose call at the end of the method is
                    // not reached a second time.
                    last_exception = NLExcepts.GetExceptionString(ex2);
                    call_OnFtpFailed(last_exception);
                    // As in download, an error during copying closes the streams, returns and leaves
                    // is_connected unchanged.
                    dispose(ftpResponse, ftpStream, fileStream);
                    return last_exception;
                }
                
                // ok
                updateConnected(null);
            }
            catch(Exception ex) {
                // Covers failures when opening the local file or the request stream. is_connected
                // is cleared below.
                last_exception = NLExcepts.GetExceptionString(ex);
                call_OnFtpFailed(last_exception);
                result = last_exception;

                // error
                updateConnected(ex);
            }

            // Closes the request stream and the local file after a success or an outer failure.
            dispose(ftpResponse, ftpStream, fileStream);
            return result;
        }
        #endregion



        #region -- FTP Command Others --
        /// <summary>
        ///  ftp 파일 삭제
        /// </summary>
        public string DeleteFile(string deleteFile)
        {
            // Synchronous. Returns an empty string on success or the error text. Unlike transfers,
            // it raises no events.
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            string result = string.Empty;
            try {
                // The path is joined with remote_folder like every other remote command.
                updatePath(remote_folder, ref deleteFile, true);
                ftpResponse = (FtpWebResponse)prepareFtpWebRequest(deleteFile, WebRequestMethods.Ftp.DeleteFile).GetResponse();
                updateConnected(null);
            }
            catch(Exception ex) {
                last_exception = NLExcepts.GetExceptionString(ex);
                result = last_exception;
                updateConnected(ex);
            }

            // Only a response can exist here, so the streams are passed as null.
            dispose(ftpResponse, null, null);
            return result;
        }

        /// <summary>
        /// ftp 파일명 수정
        /// newFileName : 새로 이름 바꿀 시, 역슬래쉬 '\' 금지
        /// 수정 성공시 결과는 메세지가 없음. [error 났을 시만 메시지 출력]
        /// </summary>
        public string RenameFile(string currentFileNameAndPath, string newFileName)
        {
            // Same result and event rules as DeleteFile.
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            string result = string.Empty;
            try {
                // Only the current path gets remote_folder; newFileName is placed in RenameTo as
                // given.
                updatePath(remote_folder, ref currentFileNameAndPath, true);
                FtpWebRequest ftp = prepareFtpWebRequest(currentFileNameAndPath, WebRequestMethods.Ftp.Rename);
                ftp.RenameTo = newFileName;
                ftpResponse = (FtpWebResponse)ftp.GetResponse();
                updateConnected(null);
            }
            catch(Exception ex) {
                last_exception = NLExcepts.GetExceptionString(ex);
                result = last_exception;
                updateConnected(ex);
            }

            dispose(ftpResponse, null, null);
            return result;
        }

        /// <summary>
        ///  원격폴더 생성
        /// </summary>
        public string CreateDirectory(string newDirectory)
        {
            // A failure here, for example when the folder already exists on the server, returns
            // the server error text.
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            string result = string.Empty;

            try {
                // The new directory name is taken relative to remote_folder.
                updatePath(remote_folder, ref newDirectory, true);
                ftpResponse = (FtpWebResponse)prepareFtpWebRequest(newDirectory, WebRequestMethods.Ftp.MakeDirectory).GetResponse();
                updateConnected(null);
            }
            catch(Exception ex) {
                last_exception = NLExcepts.GetExceptionString(ex);
                result = last_exception;
                updateConnected(ex);
            }

            dispose(ftpResponse, null, null);
            return result;
        }

        /// <summary>
        ///  원격폴더 삭제.
        /// </summary>
        public string RemoveDirectory(string directory)
        {
            // Same result rules as the other single-command methods: an empty string on success,
            // error text otherwise.
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            string result = string.Empty;

            try {
                // 원격의 폴더 지정.
                updatePath(remote_folder, ref directory, true);
                // The directory path has already been joined with remote_folder by updatePath.
                ftpResponse = (FtpWebResponse)prepareFtpWebRequest(directory, WebRequestMethods.Ftp.RemoveDirectory).GetResponse();
                updateConnected(null);
            }
            catch(Exception ex) {
                last_exception = NLExcepts.GetExceptionString(ex);
                result = last_exception;
                updateConnected(ex);
            }
            dispose(ftpResponse, null, null);
            return result;
        }

        /// <summary>
        ///  ftp 파일 오픈시 정보 : 생성시간
        /// </summary>
        public DateTime GetFileCreatedDateTime(string fileName)
        {
            // Returns DateTime.MinValue on failure, with the error text left in last_exception.
            ClearLastException();
            DateTime result = DateTime.MinValue;
            FtpWebResponse ftpResponse = null;
            try {
                updatePath(remote_folder, ref fileName, true);
                ftpResponse = (FtpWebResponse)prepareFtpWebRequest(fileName, WebRequestMethods.Ftp.GetDateTimestamp).GetResponse();
                // The value is the response's LastModified from the date-timestamp request.
                result = ftpResponse.LastModified;
                updateConnected(null);
            }
            catch(Exception ex) {
                last_exception = NLExcepts.GetExceptionString(ex);
                result = DateTime.MinValue;
                updateConnected(ex);
            }

            dispose(ftpResponse, null, null);
            return result;
        }

        /// <summary>
        ///  ftp 파일 정보 : 파일크기
        /// </summary>
        public long GetFileSize(string fileName)
        {
            // Returns -2 when the request throws, leaving the error text in last_exception and
            // is_connected false. Otherwise it returns the response's ContentLength.
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            long result = -1;
            try {
                updatePath(remote_folder, ref fileName, true);
                ftpResponse = (FtpWebResponse)prepareFtpWebRequest(fileName, WebRequestMethods.Ftp.GetFileSize).GetResponse();
                result = ftpResponse.ContentLength;
                updateConnected(null);
            }
            catch(Exception ex) {
                // -2 is set here so callers can tell a failed request apart from the initial -1.
                result = -2;
                last_exception = NLExcepts.GetExceptionString(ex);
                updateConnected(ex);
            }

            dispose(ftpResponse, null, null);
            return result;
        }
        #endregion



        #region -- FTP Command List  --
        /// <summary>
        /// ftp <=> 로컬 저장 폴더, Ftp Path 연결후 Ftp Path에서 파일이나, 서브폴더 목록을 받아옴
        /// </summary>
        public string[] GetDirectoryListSimple(string directory)
        {
            // The directory is stored in __directory before the private routine reads it.
            __directory = directory;
            return __getDirectoryListSimple();
        }

        /// <summary>
        /// Sends a name-only listing request and collects one string per line until the reader
        /// reports no more characters.
        /// </summary>
        private string[] __getDirectoryListSimple() {
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            Stream ftpStream = null;
            StreamReader ftpReader = null;

            // Collected in NLListString and converted to an array at the end, so an empty listing
            // yields an empty array, not null.
            NLListString result = new NLListString();
            // A local copy is combined, so __directory keeps the caller's value.
            string remoteRoot = __directory;
            try {
                updatePath(remote_folder, ref remoteRoot, true);
                ftpResponse = (FtpWebResponse)prepareFtpWebRequest(remoteRoot, WebRequestMethods.Ftp.ListDirectory).GetResponse();
                ftpStream = ftpResponse.GetResponseStream();
                ftpReader = new StreamReader(ftpStream);
                string line = null;
                try {
                    // Peek returning -1 ends the loop at end of stream.
                    while (ftpReader.Peek() != -1) {
                        line = ftpReader.ReadLine();
                        result.Add(line);
                    }
                }
                catch(Exception ex) {
                    // A read error keeps the lines read so far and still counts as a successful
                    // connection, but the error text is kept.
                    last_exception = NLExcepts.GetExceptionString(ex);
                }
                updateConnected(null);
            }
            catch(Exception ex) {
                // A failed request or open clears any partial result, so the caller gets an empty
                // array.
                result.Clear();
                last_exception = NLExcepts.GetExceptionString(ex);
                updateConnected(ex);
            }

            dispose(ftpResponse, ftpStream, null, ftpReader);
            // The reader is disposed along with the response and stream before the array is
            // returned.
            return result.ToArray();
        }

        /// <summary>
        ///  원격 폴더내 정보 모두
        /// </summary>
        public string[] GetDirectoryListDetailedRaw(string directory)
        {
            // Works like the simple listing but with the detailed-list method. Each line is
            // returned exactly as the server sends it, without parsing.
            ClearLastException();
            FtpWebResponse ftpResponse = null;
            Stream ftpStream = null;
            StreamReader ftpReader = null;

            NLListString result = new NLListString();
            try {
                updatePath(remote_folder, ref directory, true);
                // The detailed method returns one line per entry in the server's own format.
                ftpResponse = (FtpWebResponse)prepareFtpWebRequest(directory, WebRequestMethods.Ftp.ListDirectoryDetails).GetResponse();
                ftpStream = ftpResponse.GetResponseStream();
                ftpReader = new StreamReader(ftpStream);
                string line;
                try {
                    // Same end-of-stream test as the simple listing.
                    while (ftpReader.Peek() != -1) {
                        line = ftpReader.ReadLine();
                        result.Add(line);
                    }
                }
                catch(Exception ex) {
                    // As in the simple listing, a read error keeps the lines already read.
                    last_exception = NLExcepts.GetExceptionString(ex);
                }
                updateConnected(null);
            }
            catch(Exception ex) {
                last_exception = NLExcepts.GetExceptionString(ex);
                // Any failure before reading clears the list, so the result is an empty array.
                result.Clear();
                updateConnected(ex);
            }

            dispose(ftpResponse, ftpStream, null, ftpReader);
            return result.ToArray();
        }
        #endregion


        #region -- Dispose --
        /// <summary>
        /// Disposes both workers if they were created; running work is not waited for.
        /// </summary>
        public void Dispose()
        {
            // The transfer worker is disposed first, then the prepare worker.
            if (bgw != null) bgw.Dispose();
            if(bgw_prepare != null) bgw_prepare.Dispose();
        }
        #endregion
    }
}
