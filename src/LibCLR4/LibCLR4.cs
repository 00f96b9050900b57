/*
 * Provides small helpers for a desktop program: opening files and programs, posting form data to a
 * fixed web address over HTTP, and Win32 window messaging. CallServer reports through instance
 * fields rather than its return value: the caller fills the input and proxy fields, calls it, then
 * reads m_nResult and m_strOutput. GetModuleFileName stands in for the native call of that name by
 * copying the program's path into a caller-supplied byte buffer.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Diagnostics;

namespace LibCLR4
{
    public class Utils
    {
        public static void OpenPDF(string pdf)
        {
			if (File.Exists(pdf))
			{
				// Shell execution opens the file with whatever program is registered for its type;
				// a path that does not exist does nothing and raises no error.
				Process.Start(new ProcessStartInfo(pdf) { UseShellExecute = true });
			}
		}

		public void StartApp(string appPath)
		{
			if (File.Exists(appPath))
			{
				Process.Start(appPath);
			}
		}
	}

    public class ManagedWebAccess
    {
        //Web address
        public string m_strUrl;

        //POST data string
        public string m_strInput;

        //Response string
        public string m_strOutput;

        //Result code
        public int m_nResult;

        //Proxy
        public bool m_bUseProxy;
        public string m_strProxyAddress;
        public int m_nProxyPort;
        public string m_strProxyUsername;
        public string m_strProxyPassword;

        /// <summary>
        /// Always returns 1, because every exception is caught, so success is judged only by
        /// m_nResult being 200 (OK) rather than 0.
        /// </summary>
        public int CallServer()
        {
            // A call that fails leaves no earlier call's answer behind.
            m_nResult = 0;
            m_strOutput = "";
            System.Net.WebResponse wrResponse = null;
            try
            {
                // This is a process-wide setting, so it also affects later requests made through
                // ServicePointManager; the body is sent at once without waiting for a 100 Continue
                // reply.
                ServicePointManager.Expect100Continue = false;

                //Build url
                m_strUrl = "http://www.vendor.example/icasp/ic10.aspx/?install";

                //Create web request
                System.Net.WebRequest wrRequest = System.Net.WebRequest.Create(new Uri(m_strUrl));

                //Proxy
                System.Net.WebProxy proxy = null;
                if (this.m_bUseProxy)
                {
                    // The address is formatted as "host:port", for example "proxy" and 8080 give
                    // "proxy:8080"; true bypasses the proxy for local addresses.
                    proxy = new System.Net.WebProxy(string.Format("{0}:{1}", m_strProxyAddress, m_nProxyPort), true);
                    // Credentials are attached only when a username is given; an empty password is
                    // still sent alongside a non-empty username.
                    if (!string.IsNullOrEmpty(m_strProxyUsername))
                    {
                        proxy.Credentials = new System.Net.NetworkCredential(m_strProxyUsername, m_strProxyPassword);
                    }

                    wrRequest.Proxy = proxy;
                }

                //Set POST method
                wrRequest.Method = "POST";

                //Set content
                wrRequest.ContentType = "application/x-www-form-urlencoded";

                //Write POST string
                byte[] btPostData = Encoding.ASCII.GetBytes(m_strInput);
                // The length must be set before the request stream is opened, and must equal the
                // bytes written.
                wrRequest.ContentLength = btPostData.Length;
                Stream PostDataStream = wrRequest.GetRequestStream();
                PostDataStream.Write(btPostData, 0, btPostData.Length);
                PostDataStream.Close();

                //Retrieve response
                wrResponse = wrRequest.GetResponse();
                Stream ResponseStream = new BufferedStream(wrResponse.GetResponseStream());

                m_strOutput = "";
                int total = 0;
                bool bSuccess = true;

                while (bSuccess)
                {
                    int nByte = 0;
                    // Each byte becomes one char unchanged, so bytes 0 to 255 map to the first 256
                    // Unicode characters and multi-byte text is not decoded.
                    nByte = ResponseStream.ReadByte();
                    if (nByte == -1)
                    {
                        bSuccess = false;
                        break;

                    }
                    else
                    {
                        m_strOutput += ((char)nByte).ToString();
                        total++;
                    }
                }
                // Set only after the whole reply has been read; any exception skips this line and
                // leaves 0.
                m_nResult = (int)System.Net.HttpStatusCode.OK;
                wrResponse.Close();
            }
            catch (Exception)
            {
                if (wrResponse != null)
                    wrResponse.Close();
            }
            return 1;
        }
    };

    public class Win32
    {
        /// <summary>
        /// SendMessage waits until the target window has handled the message, whereas PostMessage
        /// below queues it and returns at once.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessage(
              IntPtr hWnd,
              int msg,
              IntPtr wParam,
              IntPtr lParam);

        [DllImport("User32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr PostMessage(
              IntPtr hWnd,		// handle to destination window
              int msg,	// message
              IntPtr wParam,	// first message parameter
              IntPtr lParam	// second message parameter
            );

        // kernel32's GetModuleFileName is not there under Mono: fills lpFilename with the
        // running program's file path (hModule 0 is the program itself) as ASCII bytes and
        // returns the number of bytes written.
        public static int GetModuleFileName(IntPtr hModule, byte[] lpFilename, int nSize)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetEntryAssembly();
            // The entry assembly can be null when the program was not started from a managed
            // executable, so the first command-line argument is used as the path instead.
            string strPath = asm != null ? asm.Location : Path.GetFullPath(Environment.GetCommandLineArgs()[0]);
            byte[] arrPath = Encoding.ASCII.GetBytes(strPath);
            // The path is cut to nSize bytes with no terminator added; a 40-byte path and nSize 32
            // copy and return 32.
            int nLen = Math.Min(arrPath.Length, nSize);
            Array.Copy(arrPath, lpFilename, nLen);
            return nLen;
        }
    }


}
