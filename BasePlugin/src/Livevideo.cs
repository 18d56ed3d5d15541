/*
 * Gets a Livevideo video link in two HTTP requests over raw sockets. The first request fetches the
 * page and reads a player URL from its GetFlashPlayer call and a file name from its title. The
 * second request fetches that player URL, and the unescaped video_id value ending in ".flv" is
 * taken from the reply. The result holds the link, two empty strings and the file name, or
 * "broken" when the page has no player call.
 */
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace BasePlugin
{

    public class Livevideo
    {
        public const string server = "www.livevideo.com";
        
        public static void setCaptchaType(Type chpt)
        {
            //nothing
        }
        
        
        public static String[] catchLink(String url, String tempDir)
        {
            Uri uri = new Uri(url);
            Socket s = Megaupload_Downloader.Func.initSock(uri);
    		s.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\n" +
    						"Host: " + uri.Host + "\r\n" +
    						"User-Agent: -\r\n" + "Connection: Close\r\n" +
    						"\r\n"));
    		
    		string data = "";
    		
    		byte[] buffer = new byte[s.ReceiveBufferSize];
    		int bytesReceived;
    		
    		// Reading ends at connection close or once the spacer image tag has arrived, which is
    		// taken as the point where the needed markup is present.
    		while ((bytesReceived = s.Receive(buffer, buffer.Length, SocketFlags.None)) > 0 && !data.Contains("<img src=/images/spacer.gif width=1 height=10 />"))
      		    data += Encoding.ASCII.GetString(buffer, 0, bytesReceived);
    		s.Close();

            string flashVars = Regex.Match(data, "GetFlashPlayer\\('[^']*").Value;
            if(flashVars == "") return new String[]{"broken", ""};
            string fileName = Regex.Match(data, "<title>[^<]*").Value;
            // Cuts from the last " -" and drops the first eight characters, so "<title> Clip -
            // Site" becomes "Clip.flv".
            fileName = fileName.Remove(fileName.LastIndexOf(" -")).Substring(8) + ".flv";
    		// Keeps everything after the first '=' in the player call's argument, and the
    		// unescaped result is used as the second URL.
    		flashVars = flashVars.Substring(flashVars.IndexOf("=")+1); // GetFlashPlayer('
    		
    		flashVars = Megaupload_Downloader.Func.urlUnescape(flashVars);
    				
    		uri = new Uri(flashVars);
    		s = Megaupload_Downloader.Func.initSock(uri);
    		
    		s.Send(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\n" +
    						"Host: " + uri.Host + "\r\n" +
    						"User-Agent: -\r\n" + "Connection: Close\r\n" +
    						"\r\n"));
    		
    		data = "";
    		
    		buffer = new byte[s.ReceiveBufferSize];
    		// Unlike the first loop, the marker is checked before each receive, so no chunk is
    		// discarded after ".flv" appears.
    		while (!data.Contains(".flv") && ((bytesReceived = s.Receive(buffer, buffer.Length, SocketFlags.None)) > 0))
      		    data += Encoding.ASCII.GetString(buffer, 0, bytesReceived);
    		s.Close();
      		    
            // Truncates the reply just after the first ".flv" and keeps only the text after
            // "video_id=", which is then unescaped into the final link.
            flashVars = data.Remove(data.IndexOf(".flv")+4);
            
            flashVars = flashVars.Substring(flashVars.IndexOf("video_id=")+9);
      		flashVars = Megaupload_Downloader.Func.urlUnescape(flashVars);
      		
      		return new String[]{flashVars, "", "", fileName};
        }
        
    }
}
