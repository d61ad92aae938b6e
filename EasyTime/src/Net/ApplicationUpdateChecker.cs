using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Xml;

namespace EasyTime.Net
{
    /// <summary>
    /// Allows an application to check online for new version,
    /// and provides information about the version.
    /// </summary>
    class ApplicationUpdateChecker
    {
        public event UpdateCheckCompleteEventHandler UpdateCheckComplete;

        String url;
        String appName;
        String appVersion;
        WebClient webClient;


        /// <summary>
        /// A class constructor.
        /// </summary>
        /// <param name="url">The server address from where updates will be downloaded from.</param>
        /// <param name="appName">The name of the current application.</param>
        /// <param name="appVersion">The version of the current application.</param>
        public ApplicationUpdateChecker(String url, String appName, String appVersion)
        {
            // Each argument failure is wrapped in a TypeInitializationException, so callers must
            // inspect InnerException to tell which argument was rejected.
            if (url == null)
            {
                throw new TypeInitializationException(typeof(ApplicationUpdateChecker).FullName,
                    new ArgumentNullException("url"));
            }
            if (url.Length == 0)
            {
                throw new TypeInitializationException(typeof(ApplicationUpdateChecker).FullName,
                    new ArgumentException("Parameter [url] cannot be empty."));
            }

            if (appName == null)
            {
                throw new TypeInitializationException(typeof(ApplicationUpdateChecker).FullName,
                    new ArgumentNullException("appName"));
            }
            if (appName.Length == 0)
            {
                throw new TypeInitializationException(typeof(ApplicationUpdateChecker).FullName,
                    new ArgumentException("Parameter [appName] cannot be empty."));
            }

            if (appVersion == null)
            {
                throw new TypeInitializationException(typeof(ApplicationUpdateChecker).FullName,
                    new ArgumentNullException("appVersion"));
            }
            if (appVersion.Length == 0)
            {
                throw new TypeInitializationException(typeof(ApplicationUpdateChecker).FullName,
                    new ArgumentException("Parameter [appVersion] cannot be empty."));
            }

            this.url = url;
            this.appName = appName;
            this.appVersion = appVersion;

            
            this.webClient = new WebClient();
            this.webClient.Encoding = Encoding.UTF8;
            
            // The handler is attached once here, so each Run raises UpdateCheckComplete once per
            // finished download.
            webClient.DownloadDataCompleted
                += this.WebClient_DownloadDataCompleted;
        }


        private void WebClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            UpdateInfo info = null;
            try
            {
                // Only a download that neither failed nor was cancelled is parsed; a failed one
                // reaches the listeners with its own error.
                if (e.Error == null  &&  (!e.Cancelled))
                {
                    if (e.Result != null)
                    {
                        info = this.GetAvailableFiles(e.Result);
                    }
                }

                // Raised even when no info was produced, so listeners always get a completion
                // signal carrying any download error.
                UpdateCheckCompleteEventArgs eventArgs 
                    = new UpdateCheckCompleteEventArgs(info, e.Error);
                this.OnUpdateCheckComplete(eventArgs);
            }
            // Exception
            catch (Exception exInner)
            {
                UpdateCheckCompleteEventArgs eventArgs
                    = new UpdateCheckCompleteEventArgs(info, exInner);
                this.OnUpdateCheckComplete(eventArgs);
            }
        }


        /// <summary>
        /// Used to invoke UpdateCheckComplete.
        /// </summary>
        protected virtual void OnUpdateCheckComplete(UpdateCheckCompleteEventArgs e)
        {
            UpdateCheckCompleteEventHandler handler = this.UpdateCheckComplete;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        

        /// <summary>
        /// Parses the downloaded update description and returns the available version and files.
        /// </summary>
        /// <param name="source">The downloaded update description.</param>
        private UpdateInfo GetAvailableFiles(byte[] source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("Parameter [result] cannot be null.");
            }
            
            // Get list of available files to download
            List<String> listFiles = new List<string>();

            XmlDocument doc = new XmlDocument();
            // No resolver is set, so external DTDs or entities are never fetched while loading.
            doc.XmlResolver = null;
            String content = Encoding.UTF8.GetString(source);
            String fixedString;
            // Drops anything before the first '<', such as a byte-order mark decoded as text. If
            // there is no '<', IndexOf returns -1 and Substring throws.
            Int32 x = content.IndexOf("<");
            if (x != 0)
                fixedString = content.Substring(x);
            else
                fixedString = content;

                

            doc.LoadXml(fixedString);


            // The root element, whether or not an XML declaration comes before it.
            XmlNode rootNode = doc.DocumentElement;
            // Version
            XmlNode versionElement = rootNode.FirstChild;
            if (versionElement == null)
            {
                return null;
            }

            String version = versionElement.InnerText;
            // Any difference, not only a higher number, counts as an update; an equal version
            // leaves the file list empty.
            if (!this.appVersion.Equals(version))
            {
                // Files
                XmlNode filesElement = rootNode.ChildNodes[1];
                String files = filesElement.InnerText;

                if (files != null  &&  files.Length > 0)
                {
                    // Names are separated by ';'. A trailing ';' adds an empty entry, because the
                    // split does not drop empty parts. For example, "a.exe;b.dll" gives two files.
                    String[] filesParsed = files.Split(';');
                    foreach (String fileElem in filesParsed)
                    {
                        listFiles.Add(fileElem);
                    }
                }
            }


            return new UpdateInfo(
                version, listFiles);
        }

        /// <summary>
        /// Runs the download process.
        /// </summary>
        public void Run()
        {
            // The description file is named after the application, for example
            // "EasyTime.update.xml".
            String file = this.appName + ".update.xml";
            // Asynchronous. The result arrives through WebClient_DownloadDataCompleted, and
            // calling this again before it finishes makes WebClient throw.
            this.webClient.DownloadDataAsync(new Uri(url + "/" + file));
        }
    }
}
