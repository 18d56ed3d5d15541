/*
 * Gets the direct download link from a Fileqube page by sending a raw HTTP GET over a socket and
 * finding the download anchor in the HTML. It returns the link with an empty second element, or
 * "broken" when the anchor is missing. setCaptchaType does nothing for this host.
 */
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace BasePlugin
{

    public class Fileqube
    {
        public const string server = "www.fileqube.com";
        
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
    		
    		// Reading stops when the server closes the connection or once the "Download file"
    		// anchor text has arrived. The chunk received in the round where the marker is found
    		// is discarded.
    		while ((bytesReceived = s.Receive(buffer, buffer.Length, SocketFlags.None)) > 0 && !data.Contains("Download file</strong></a>"))
                    data += Encoding.ASCII.GetString(buffer, 0, bytesReceived);
    		s.Close();

            string href = Regex.Match(data, "href=\"[^\"]*\" target=\"_top\" style=\"color\\:#333333;\" onclick=\"urchinTracker \\('/download'\\);\"><strong>Download file</strong>").Value;
            // A page without the anchor is reported as the pair {"broken", ""}.
            if(href == "") return new String[]{"broken", ""};
            href = href.Substring(6);
            return new String[]{href.Remove(href.IndexOf("\"")), ""};
            
        }
        
    }
}
