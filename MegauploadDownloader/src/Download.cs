/*
 * Downloads one file for a page URL. A per-host plugin from Program.downloadCatchers can first
 * resolve the URL, then a hand-written HTTP/1.1 request goes over a raw TCP socket and the
 * response headers are parsed. The body is streamed into a temp file on a worker thread and
 * finally moved into the download directory. startDownload (directly or through
 * startDownloadAsync) either resumes an existing temp file via RestartDownload or sends a fresh
 * request, and both paths hand the connected socket to manageDownload. Fields are shared by the
 * UI, starter and download threads, and property setters notify the owner control through Invoke.
 * Failures raise Error and, when retry is enabled in settings, count down and restart
 * asynchronously.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace Megaupload_Downloader{
	public class Download:IDisposable{
		public delegate void RedirectHandler(object sender,RedirectEventArgs e);
		/// <summary>
		/// Start defaults to false and AllowRedirect to true, so a handler that changes nothing
		/// lets the redirect happen without starting the new download.
		/// </summary>
		public class RedirectEventArgs:EventArgs{
			private System.Uri url;
			private bool strt;
			private bool allow;
			private DwnPlugin plug;
			internal RedirectEventArgs(System.Uri url,DwnPlugin p){
				this.strt=false;
				this.allow=true;
				this.url=url;
				this.plug=p;
			}
			public System.Uri URL{
				get{
					return this.url;
				}
			}
			public bool Start{
				get{
					return this.strt;
				}set{
					this.strt=value;
				}
			}			
			public bool AllowRedirect{
				get{
					return this.allow;
				}set{
					this.allow=value;
				}
			}
			public DwnPlugin Plugin{
				get{
					return this.plug;
				}
			}
		}
		public event argumentedHandler OnDownloadComplete;
		public event genericHandler OnPropertyChanged;
		public event genericHandler OnStateChange;
		public event argumentedHandler OnDownloadAbort;
		public event RedirectHandler OnRedirect;
		/// <summary>
		/// Cleared at each startDownload and set by isValid once the plugin accepts the URL.
		/// </summary>
		private bool validated;
		private MIME mime;
		private System.Uri baseUrl;
		private string stringUrl;
		/// <summary>
		/// Connected by startDownload or RestartDownload with the headers already consumed, then
		/// read by manageDownload.
		/// </summary>
		private Socket sock;
		private Thread download;
		private Thread starter;
		/// <summary>
		/// When null, setters skip notifications; Dispose sets it to null first so resets raise no
		/// events.
		/// </summary>
		private Control owner;
		private float speed;
		private long downloaded;
		private long downloadLength;
		private int error;
		private Stato state;
		/// <summary>
		/// Seconds left in a countdown; nonzero values show in getStateString.
		/// </summary>
		private int waiting;
		/// <summary>
		/// TickCount at start; once manageDownload completes it holds the elapsed milliseconds
		/// instead.
		/// </summary>
		private int started;
		private object plugin;
		private string tempName="";
		public bool SupportsMultipleDownloads{
			get{
				if(this.plugin==null){
					return true;
				}
				return ((DwnPlugin)plugin).multiDownload;
			}
		}
		public string Host{
			get{
				return host;
			}
		}
		public bool Validated{
			get{
				return this.validated;
			}
		}
		public int StartTime{
			get{
				return this.started;
			}
		}
		public float Speed{
			get{
				return this.speed;
			}
			// manageDownload writes the speed field directly, so per-chunk updates raise no
			// events; only this setter notifies.
			set{
				this.speed=value;
				if(this.owner==null){
					return;
				}
				this.owner.Invoke(this.OnPropertyChanged);
			}
		}
		public MIME Mime{
			get{
				return mime;
			}
		}
		public string Name{
			get{
				return this.name;
			}
			set{
				this.name=value;
				mime=MIME.GetMime(value);
				if(this.owner==null){
					return;
				}
				this.owner.Invoke(this.OnPropertyChanged);
			}
		}
		public long Downloaded{
			get{
				return this.downloaded;
			}
			set{
				this.downloaded=value;
				if(this.owner==null){
					return;
				}
				this.owner.Invoke(this.OnPropertyChanged);
			}
		}
		public enum Stato:int{
			Stopped,
			Waiting,
			Paused,
			Downloading,
			Complete,
			Broken
		};
		public long DownloadLength{
			get{
				return this.downloadLength;
			}
			set{
				this.downloadLength=value;
				if(this.owner==null){
					return;
				}
				this.owner.Invoke(this.OnPropertyChanged);
			}
		}
		public int Error{
			get{
				return this.error;
			}
			// Clears the plugin's status text so getStateString stops showing it after a failure.
			set{
				this.error=value;
				if(plugin is AsyncStateReporter){
					((AsyncStateReporter)plugin).State=null;
				}
				if(this.owner==null){
					return;
				}
				this.owner.Invoke(this.OnPropertyChanged);
			}
		}
		private string name="";
		public string TempName{
			get{
				return this.tempName;
			}
			set{
				this.tempName=value;
				if(this.owner==null){
					return;
				}
				this.owner.Invoke(this.OnPropertyChanged);
			}
		}
		public string BaseUrl{
			get{
				return stringUrl;
			}
		}
		public Stato State{
			get{
				return this.state;
			}
			// Once Broken, every later assignment through this setter is ignored; only direct
			// field writes such as Dispose's leave that state.
			set{
				if(this.state==Stato.Broken){
					return;
				}
				this.state=value;
				if(this.owner==null){
					return;
				}
				this.owner.Invoke(this.OnStateChange);
				this.owner.Invoke(this.OnPropertyChanged);
			}
		}
		public int Waiting{
			get{
				return waiting;
			}set{
				// Equal values raise nothing, so countdowns notify once per real change.
				if(this.waiting==value){
					return;
				}
				this.waiting=value;
				if(this.owner==null){
					return;
				}
				this.owner.Invoke(this.OnPropertyChanged);
			}
		}
		/// <summary>
		/// System.Uri throws on a malformed page. The no-op handlers make the events non-null,
		/// because they are raised directly without null checks.
		/// </summary>
		public Download(string page,Control controlOwner){
			this.baseUrl=new System.Uri(page);
			this.stringUrl=page;
			this.host=this.baseUrl.Host;
			if(Program.downloadCatchers.ContainsKey(host)){
				this.plugin=Program.downloadCatchers[host];
			}
			this.OnDownloadComplete+=delegate(object c){
				if(state==Stato.Broken){
					return;
				}
				// An unknown length (0) becomes 1 so Downloaded equals DownloadLength and progress
				// reads full.
				if(this.downloadLength==0){
					this.downloadLength=1;
				}
				this.Downloaded=DownloadLength;
				this.State=Stato.Complete;
				this.Speed=0;
				// After File.Move the temp path normally no longer exists, and File.Delete does
				// not throw for a missing file.
				File.Delete(Properties.Settings.Default.tempDir+this.TempName);
			};
			this.OnStateChange+=delegate(){return;};
			this.OnPropertyChanged+=delegate(){return;};
			this.OnRedirect+=delegate(object c,RedirectEventArgs d){return;};
			// The State setter ignores this when the download is Broken.
			this.OnDownloadAbort+=delegate(object c){
				this.State=Stato.Stopped;
				this.started=0;
			};
			this.owner=controlOwner;
			this.mime=new MIME();
		}
		public void Dispose(){
			this.owner=null;
			if(this.download!=null) this.download.Abort();
			if(this.starter!=null) this.starter.Abort();
			this.baseUrl=null;
			this.download=null;
			this.downloaded=0;
			this.state=Stato.Stopped;
			this.downloadLength=0;
			this.error=0;
			name="";
			this.speed=0;
			if(this.sock!=null) this.sock.Close();
			this.sock=null;
			tempName="";
		}
		/// <summary>
		/// Blocks the calling thread (sleeps, DNS, socket reads); runs only from Stopped or Paused.
		/// </summary>
		public void startDownload(){
			if(this.state==Stato.Broken){
				return;
			}
			this.validated=false;
			if(this.state!=Stato.Stopped && this.state!=Stato.Paused)
				return;
			this.waiting=0;
			this.started=System.Environment.TickCount;
			// An existing temp file from an earlier run means the transfer is resumed rather than
			// restarted.
			if(this.tempName!="" && File.Exists(Properties.Settings.Default.tempDir+this.tempName)){
				this.RestartDownload();
				return;
			}
			try{
				this.Downloaded=0;
				this.State=Stato.Waiting;
				this.DownloadLength=0;
				this.Name="";
				this.Speed=0;
				this.TempName="";
				string[] toGet;
				// Elements as used below: [0] URL, [1] cookie or form data, [2] seconds to wait,
				// [3] suggested file name, [4] POST body; without a plugin only [0] and an empty
				// [1] exist.
				if(this.plugin==null){
					toGet=new String[]{this.baseUrl.OriginalString,""};
				}else{ 
					toGet=((DwnPlugin)this.plugin).catchLink(this.baseUrl.OriginalString,(Path.IsPathRooted(Properties.Settings.Default.utilityDir)?Properties.Settings.Default.utilityDir:Program.appPath+Properties.Settings.Default.utilityDir));
				}
				if(toGet[0]=="" || toGet[0]==null){
					throw new Exception("Risposta invalida del plugin");
				}else if(toGet[0].ToLower()=="broken"){
					this.State=Stato.Broken;
					this.OnDownloadComplete(this);
					return;
				}
				System.Uri newUrl=new System.Uri(toGet[0]);
				// A leading '\r' marks a redirect whose target is the rest of the string; if
				// AllowRedirect is false, the download continues with newUrl.
				if(toGet[0][0]=='\r'){
					RedirectEventArgs rObject=new RedirectEventArgs(newUrl,Program.downloadCatchers.ContainsKey(newUrl.Host)?(DwnPlugin)Program.downloadCatchers[newUrl.Host]:null);
					this.OnRedirect(this,rObject);
					if(rObject.AllowRedirect){
						this.baseUrl=new System.Uri(toGet[0].Substring(1));
						this.stringUrl=toGet[0].Substring(1);
						this.host=this.baseUrl.Host;
						this.plugin=rObject.Plugin;
						// Stopped is needed so the recursive startDownload passes its
						// Stopped/Paused check.
						this.State=Stato.Stopped;
						if(rObject.Start){
							this.startDownload();
						}
						return;
					}
				}
				// Default name is the text after the last '/' of the resolved URL.
				string nFile=Func.urlUnescape(toGet[0].Substring(toGet[0].LastIndexOf("/")+1));
				if(toGet.Length>=3 && toGet[2]!=""){
					// Each decrement raises OnPropertyChanged, giving a one-per-second countdown.
					for(this.Waiting=int.Parse(toGet[2]);this.Waiting>0;this.Waiting--) Thread.Sleep(1000);
					this.Waiting=0;
				}
				this.initSocket(newUrl);
				string preRequest;
				// Empty [1] gives a plain GET; [1] starting with '\n' carries a Cookie value and
				// becomes a POST when [4] is non-empty; otherwise [1] is a form-encoded POST body.
				// Connection: Close lets the end of the body be detected by the server closing.
				if(toGet[1]==""){
					preRequest="GET "+newUrl.PathAndQuery+" HTTP/1.1\r\nHost: "+newUrl.Host+"\r\nUser-Agent: -\r\nConnection: Close\r\n\r\n";
				}else if(toGet[1][0].ToString()=="\n"){
					preRequest=(toGet.Length>4 && toGet[4]!=""?"POST ":"GET ")+newUrl.PathAndQuery+" HTTP/1.1\r\nHost: "+newUrl.Host+"\r\nUser-Agent: -\r\nConnection: Close\r\nCookie: "+toGet[1].Substring(1)+"\r\n"+(toGet.Length>4?"Content-Length: "+toGet[4].Length+"\r\n\r\n"+toGet[4]:"\r\n");
				}else{
					preRequest="POST "+newUrl.PathAndQuery+" HTTP/1.1\r\nHost: "+newUrl.Host+"\r\nUser-Agent: -\r\nConnection: Close\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: "+toGet[1].Length+"\r\n\r\n"+toGet[1];
				}
				this.sock.Send(Encoding.ASCII.GetBytes(preRequest));
				string Headers="";
				int ret=0;
				byte[] head=new byte[1];
				// One byte at a time so no body bytes are consumed; everything after the blank
				// line stays in the socket for manageDownload. A zero read means the connection
				// closed before the headers ended.
				while(!Headers.Contains("\r\n\r\n")){
					ret=this.sock.Receive(head,1,SocketFlags.None);
					Headers+=Encoding.UTF8.GetString(head,0,ret);
					if(ret==0) throw new Exception("Invalid server response");
				}
				bool valid=false;
				// A name is accepted only if it passes IsValidFilename and has no directory part.
				if(Headers.Contains("Content-Type:")){
					string result=Headers.Substring(Headers.IndexOf("Content-Type"),Headers.IndexOf("\r",Headers.IndexOf("Content-Type"))-Headers.IndexOf("Content-Type"));
					if(result.Contains("name=\"")){
						nFile=result.Substring(result.IndexOf("name=\"")+"name=\"".Length);
						nFile=nFile.Remove(nFile.IndexOf("\""));
						valid=Func.IsValidFilename(nFile) && nFile==Path.GetFileName(nFile);
					}
				}
				if(Headers.Contains("Content-Disposition:")){
					string result=Headers.Substring(Headers.IndexOf("Content-Disposition"),Headers.IndexOf("\r",Headers.IndexOf("Content-Disposition"))-Headers.IndexOf("Content-Disposition"));
					// The search for name=" finds the tail of filename=", so the same quoted value
					// is taken; this overrides any Content-Type name.
					if(result.Contains("filename=\"")){
						nFile=result.Substring(result.IndexOf("name=\"")+"name=\"".Length);
						nFile=nFile.Remove(nFile.IndexOf("\""));
						valid=Func.IsValidFilename(nFile) && nFile==Path.GetFileName(nFile);
					}
				}
				// A plugin-suggested name forces the dialog unless askName is off.
				if(toGet.Length>= 4 && toGet[3]!=""){
					valid=false;
				}
				if(Properties.Settings.Default.askName==false){
					string tempS=Func.urlUnescape(toGet[0].Substring(toGet[0].LastIndexOf("/")+1));
					if(toGet.Length<4 || toGet[3]==""){
						if(Func.IsValidFilename(tempS)){
							nFile=tempS;
							valid=true;
						}
					}else{
						nFile=Func.GetValidFilename(Func.urlUnescape(toGet[3]));
						valid=true;
					}
				}
				// Triggers on a name over 240 chars, a first-character-only dot, or an extension
				// over 4 chars. With no dot, LastIndexOf is -1 and Substring(0) is the whole name,
				// so "README" (6) asks while "data" (4) does not.
				if(!valid || nFile.Length>240 || nFile.LastIndexOf(".")==0 || nFile.Substring(nFile.LastIndexOf(".")+1).Length>4){
					genericHandler askName=delegate(){
						if(toGet.Length<4 || toGet[3]==""){
							nFile=FilenameCheck.ShowDialog(this.owner,nFile,Func.urlUnescape(toGet[0].Substring(toGet[0].LastIndexOf("/")+1)));
						}else{
							nFile=FilenameCheck.ShowDialog(this.owner,Func.GetValidFilename(Func.urlUnescape(toGet[3])),nFile,Func.urlUnescape(toGet[0].Substring(toGet[0].LastIndexOf("/")+1)));
						}
					};
					// The dialog runs on the UI thread and this thread waits until it closes;
					// owner must be non-null here.
					this.owner.Invoke(askName);
				}
				this.Name=nFile;
				// A Location header or no "200 OK" before the blank line is a failure. Retry-After
				// is parsed with "0" prefixed, so " 120" gives 120 and an empty value gives 0; the
				// catch turns it into a wait.
				if(Headers.Contains("Location:") || !Headers.Remove(Headers.IndexOf("\r\n\r\n")).Contains("200 OK")){
					if(Headers.ToLower().Contains("\r\nretry-after")){
						int retryAfter=int.Parse("0"+Regex.Match(Headers,"\r\nRetry-After:([^\r]*)").Groups[1].Value.Trim());
						throw new DownloadLimitExceededException(retryAfter);
					}else{
						this.Error++;
						this.OnDownloadAbort(this);
					}
					return;
				}
				string length;
				// Keeps the text up to '\n'; the trailing '\r' and spaces are whitespace that
				// long.Parse accepts. A missing header means length 0, i.e. unknown.
				if(Headers.Contains("Content-Length:")){
					length=Headers.Substring(Headers.IndexOf("Content-Length:"));
					length=length.Remove(length.IndexOf("\n")).Substring("Content-Length:".Length);
				}else length="0";
				this.DownloadLength=long.Parse(length);
				this.download=new Thread(new ThreadStart(this.manageDownload));
				this.download.Start();
			}catch(Exception ex){
				this.Error++;
				if(ex is ThreadAbortException || Properties.Settings.Default.retryDownload==false){
					this.OnDownloadAbort(this);
					return;
				}
				if(ex is DownloadLimitExceededException){
					DownloadLimitExceededException e=(ex as DownloadLimitExceededException);
					this.State=Stato.Waiting;
					for(this.Waiting=e.RestartIn;this.Waiting>0 && state==Stato.Waiting;this.Waiting--) Thread.Sleep(1000);
					this.Waiting=0;
					if(this.state==Stato.Waiting){
						this.state=Stato.Stopped;
						this.startDownloadAsync();
					}
					return;
				}
				this.State=Stato.Waiting;
				for(this.Waiting=Properties.Settings.Default.retryWait;this.Waiting>0 && state==Stato.Waiting;this.Waiting--) Thread.Sleep(1000);
				this.Waiting=0;
				if(this.state==Stato.Waiting){
					this.state=Stato.Stopped;
					this.startDownloadAsync();
				}
			}
		}
		/// <summary>
		/// Resumes into the existing temp file. If the plugin is null or its resume fails or
		/// returns null, a plain GET with a Range header starting at the file length is sent
		/// instead.
		/// </summary>
		private void RestartDownload(){
			FileStream file=null;
			try{
				this.Downloaded=0;
				this.State=Stato.Waiting;
				this.DownloadLength=0;
				this.Speed=0;
				file=File.OpenWrite(Properties.Settings.Default.tempDir+this.tempName);
				file.Seek(file.Length,SeekOrigin.Begin);
				try{
					this.sock=((DwnPlugin)this.plugin).resume(file.Length,this.BaseUrl,(Path.IsPathRooted(Properties.Settings.Default.utilityDir)?Properties.Settings.Default.utilityDir:Program.appPath+Properties.Settings.Default.utilityDir));
					if(this.sock==null) throw new NoServerAnswerException();
				}catch(Exception){
					this.sock=Func.initSock(baseUrl);
					this.sock.Send(Encoding.ASCII.GetBytes("GET "+this.baseUrl.PathAndQuery+" HTTP/1.1\r\nHost:"+this.baseUrl.Host+"\r\nUser-Agent: -\r\nConnection: Close\r\nRange: bytes="+file.Length.ToString()+"-\r\n\r\n"));
				}
				string Headers="";
				int ret=0;
				byte[] head=new byte[1];
				while(!Headers.Contains("\r\n\r\n")){
					ret=this.sock.Receive(head,1,SocketFlags.None);
					Headers+=Encoding.ASCII.GetString(head,0,ret);
					if(ret==0) throw new Exception("Invalid server response");
				}
				// Accepts 206, 200 OK or any Content-Range; redirects and other replies abort or
				// wait on Retry-After as in startDownload.
				if(Headers.Contains("Location:") || (!Headers.ToLower().Contains("206 partial content") && !Headers.ToLower().Contains("200 ok") && !Headers.ToLower().Contains("\r\ncontent-range:"))){
					file.Close();
					if(Headers.ToLower().Contains("\r\nretry-after")){
						int retryAfter=int.Parse("0"+Regex.Match(Headers,"\r\nRetry-After:([^\r]*)").Groups[1].Value.Trim());
						throw new DownloadLimitExceededException(retryAfter);
					}else{
						this.Error++;
						this.OnDownloadAbort(this);
					}
					return;
				}
				string length;
				if(Headers.Contains("Content-Length:")){
					length=Headers.Substring(Headers.IndexOf("Content-Length:"));
					length=length.Remove(length.IndexOf("\n")).Substring("Content-Length:".Length);
				}else length="0";
				// The server ignored the range, so the temp file is emptied and the body written
				// from zero.
				if(!Headers.ToLower().Contains("206 partial content") && !Headers.ToLower().Contains("\r\ncontent-range:")) file.SetLength(0);
				// Total is remaining plus kept bytes: a 1000-byte file and a 206 with
				// Content-Length 500 gives 1500; length "0" stays 0 (unknown).
				this.DownloadLength=long.Parse(length)+(length=="0"?0:file.Length);
				// Closed here because manageDownload reopens the same file for appending.
				file.Close();
				this.download=new Thread(new ThreadStart(this.manageDownload));
				this.download.Start();
			}catch(Exception ex){
				this.Error++;
				if(file!=null) file.Close();
				if(ex is ThreadAbortException || Properties.Settings.Default.retryDownload==false){
					this.OnDownloadAbort(this);
					return;
				}else if(ex is DownloadLimitExceededException){
					DownloadLimitExceededException e=(ex as DownloadLimitExceededException);
					this.State=Stato.Waiting;
					for(this.Waiting=e.RestartIn;this.waiting>0 && state==Stato.Waiting;this.Waiting--) Thread.Sleep(1000);
					this.Waiting=0;
					if(this.state==Stato.Waiting){
						this.state=Stato.Stopped;
						this.startDownloadAsync();
					}
					return;
				}
				this.State=Stato.Waiting;
				for(this.Waiting=Properties.Settings.Default.retryWait;this.Waiting>0 && state==Stato.Waiting;this.Waiting--) Thread.Sleep(1000);
				this.waiting=0;
				if(this.state==Stato.Waiting){
					this.state=Stato.Stopped;
					this.startDownloadAsync();
				}
				return;
			}
		}
		/// <summary>
		/// Replaces the starter reference without aborting a previous starter thread.
		/// </summary>
		public void startDownloadAsync(){
			this.starter=new Thread(new ThreadStart(this.startDownload));
			this.starter.Start();
		}
		/// <summary>
		/// Runs on the download thread; exits if stopped before the thread got going.
		/// </summary>
		private void manageDownload(){
			if(this.state==Stato.Stopped || this.state==Stato.Broken){
				return;
			}
			this.State=Stato.Downloading;
			FileStream file=null;
			try{
				// Temp name is the hex hash of Name plus a hex TickCount hash with ".mdtmp",
				// regenerated while such a file exists.
				if(this.tempName==""){
					int tickC=System.Environment.TickCount.GetHashCode();
					string nameHash=this.Name.GetHashCode().ToString("x");
					if(File.Exists(Properties.Settings.Default.tempDir+nameHash+tickC.ToString("x")+".mdtmp")){
						while(File.Exists(Properties.Settings.Default.tempDir+nameHash+tickC.ToString("x")+".mdtmp")){
							tickC=System.Environment.TickCount.GetHashCode();
						}
					}
					this.TempName=nameHash+tickC.ToString("x")+".mdtmp";
				}
				file=File.OpenWrite(Properties.Settings.Default.tempDir+this.tempName);
				file.Seek(file.Length,SeekOrigin.Begin);
				int retByte=0;
				byte[] buffer=new byte[this.sock.ReceiveBufferSize];
				int len=0;
				// Minus one keeps the elapsed time at least 1 ms. Speed counts this session's
				// bytes only: 500000 bytes after 2000 ms gives 250000 bytes per second.
				this.started=System.Environment.TickCount-1;
				while((retByte=this.sock.Receive(buffer,buffer.Length,SocketFlags.None))>0){
					len+=retByte;
					file.Write(buffer,0,retByte);
					this.downloaded=file.Length;
					this.speed=len*(1000f/(System.Environment.TickCount-this.started));
					// file.Length includes resumed bytes, so it is compared with the total. With
					// unknown length, Poll waits ReceiveTimeout*1000 microseconds (20 s here);
					// readable with nothing available means the peer closed.
					if(file.Length>=this.downloadLength && this.downloadLength!=0){
						break;
					}else if(this.downloadLength==0 && sock.Poll(sock.ReceiveTimeout*1000,SelectMode.SelectRead) && sock.Available==0){
						break;
					}
					// Pausing keeps the socket open and sleeps in 400 ms steps until state
					// changes.
					while(this.state==Stato.Paused){
						Thread.Sleep(400);
					}
				}
				// A short file goes to the catch and its retry path.
				if(file.Length<this.downloadLength) throw new NoServerAnswerException();
				file.Dispose();
				this.sock.Close();
				string checkName=name;
				if(File.Exists(Properties.Settings.Default.downDir+checkName)){
					// Inserts "(n)" before the last dot, or at the end if none, using the lowest
					// free n: with "a.zip" and "a(0).zip" present the name becomes "a(1).zip".
					int num,dot=checkName.LastIndexOf(".")<0?checkName.Length:checkName.LastIndexOf(".");
					for(num=0;File.Exists(Properties.Settings.Default.downDir+checkName.Insert(dot,"("+num.ToString()+")"));num++);
					this.Name=checkName.Insert(dot,"("+num.ToString()+")");
					num=0;
				}
				File.Move(Properties.Settings.Default.tempDir+this.tempName,Properties.Settings.Default.downDir+this.Name);
				this.owner.Invoke(this.OnDownloadComplete,this);
				this.started=System.Environment.TickCount-this.started;
			}catch(Exception ex){
				this.Error++;
				if(file!=null)file.Close();
				this.OnDownloadAbort(this);
				if(!(ex is ThreadAbortException) && Properties.Settings.Default.retryDownload){
					this.State=Stato.Waiting;
					for(this.Waiting=Properties.Settings.Default.retryWait;this.waiting>0 && state==Stato.Waiting;this.Waiting--) Thread.Sleep(1000);
					this.waiting=0;
					if(this.state==Stato.Waiting){ this.state=Stato.Stopped; this.startDownloadAsync(); }
				}
				if(this.download!=null)
					this.download.Abort();
			}
		}
		/// <summary>
		/// Clearing tempName makes the next start fresh instead of resuming.
		/// </summary>
		public void stopDownload(){
			if(this.state==Stato.Broken){
				return;
			}
			this.tempName="";
			this.OnDownloadAbort(this);
			this.State=Stato.Stopped;
			if(this.starter!=null) 
				this.starter.Abort();
			if(this.download!=null) 
				this.download.Abort();
			this.downloaded=0;
		}
		/// <summary>
		/// Only changes state; manageDownload's loop notices it and waits.
		/// </summary>
		public void pauseDownload(){
			if(this.state==Stato.Broken){
				return;
			}
			if(this.state!=Stato.Stopped) 
				this.State=Stato.Paused;
		}
		/// <summary>
		/// During a countdown the download is stopped, which clears tempName, and restarted fresh.
		/// With a live socket the paused loop just continues. Otherwise tempName is kept, so the
		/// restart resumes through RestartDownload.
		/// </summary>
		public void resumeDownload(){
			if(this.state==Stato.Broken){
				return;
			}
			if(this.Waiting!=0){
				this.stopDownload();
				this.startDownloadAsync();
				return;
			}
			if(this.sock!=null && this.sock.Connected){
				this.State=Stato.Downloading;
				return;
			}
			if(this.starter!=null) this.starter.Abort();
			if(this.download!=null) this.download.Abort();
			this.startDownloadAsync();
			return;
		}
		/// <summary>
		/// Tries each resolved address in order and keeps the first connection. If none connects,
		/// sock stays null and the Connected check throws; every failure becomes
		/// ConnectionException.
		/// </summary>
		private void initSocket(System.Uri url){
			try{
				IPHostEntry ips=Dns.GetHostEntry(url.Host);
				if(this.sock!=null) this.sock.Close();
				this.sock=null;
				foreach(IPAddress ip in ips.AddressList){
					IPEndPoint hostep=new IPEndPoint(ip,url.Port);
					Socket testSock=new Socket(hostep.AddressFamily,SocketType.Stream,ProtocolType.Tcp);
					try{ testSock.Connect(hostep); }catch(SocketException){ testSock.Close(); continue; }
					if(testSock.Connected == true){
						this.sock=testSock;
						break;
					}
				}
				if(this.sock.Connected == false) throw new Exception();
				
				this.sock.ReceiveTimeout=20000;
			}catch{
				throw new ConnectionException();
			}
		}
		/// <summary>
		/// The label key is "State" plus the enum number, e.g. Waiting gives "State1", followed by
		/// the countdown or the plugin's status text.
		/// </summary>
		public String getStateString(){
			if(this.state==Stato.Waiting){
				if(this.waiting!=0){
					return Program.Lang["State"+((int)this.state)]+"("+Func.getSecondsFormat(this.waiting)+")";
				}else if(this.plugin is AsyncStateReporter){
					string result=(this.plugin as AsyncStateReporter).State;
					if(!string.IsNullOrEmpty(result)){
						return Program.Lang["State"+((int)this.state)]+"("+result+")";
					}
				}
			}
			return Program.Lang["State"+((int)this.state)];
		}
		private string host="";
		/// <summary>
		/// A plugin rejection marks the download Broken permanently; no plugin or an exception from
		/// the check counts as valid.
		/// </summary>
		public bool isValid(){
			try{
				if(this.plugin!=null && !((DwnPlugin)this.plugin).isValid(this.baseUrl.OriginalString)){
					this.State=Stato.Broken;
					return false;
				}
				this.validated=true;
				this.OnStateChange();
				return true;
			}catch{
				return true;
			}
		}
		/// <summary>
		/// The asynchronous form runs isValid through delegate BeginInvoke and discards the result.
		/// </summary>
		public void isValid(bool async){
			if(!async){
				isValid();
				return;
			}
			genericHandler d=new genericHandler(delegate(){
				this.isValid();
			});
			d.BeginInvoke(null,null);
		}
		/// <summary>
		/// Explicit interface implementation forwarding to the public Dispose.
		/// </summary>
		void System.IDisposable.Dispose() => this.Dispose();
	}
}
