/*
 * Checks a remote XML description for a newer release and, if one exists, downloads it into the
 * documents folder. CheckForNewVersion starts an asynchronous string download. Its completion
 * handler deserializes UpdateOptions, records the check time and compares versions. On a newer
 * version it starts a second asynchronous read, whose handler streams the file to disk and sets
 * App.IsUpdateReady. Both addresses must be https, and errors inside the handlers are logged and
 * reported rather than thrown to the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;

namespace PCSpeedUp
{
    class VersionChecker
    {
        public static void CheckForNewVersion(string url)
        {
            Logger.Instance.LogMessage(url, Logger.MessageType.Info);

            // The description names the program that the service runs as the update, so it is
            // read only over https, as the update itself is.
            if (new Uri(url).Scheme != Uri.UriSchemeHttps)
            {
                // Thrown synchronously to the caller before any request is made; a malformed
                // address already throws from the Uri constructor.
                throw new Exception("ERROR: CheckForNewVersion: not an https address: " + url);
            }

            var wc = new WebClient();
            wc.DownloadStringCompleted += client_DownloadStringCompleted;
            // Returns at once, and the result arrives in the handler below.
            wc.DownloadStringAsync(new Uri(url));
        }

        static void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (!e.Cancelled && e.Error == null)
                {
                    var mySerializer = new XmlSerializer(typeof(UpdateOptions));

                    // Content whose root element does not fit UpdateOptions is ignored, which
                    // leaves the settings untouched; the text is parsed a second time by
                    // Deserialize.
                    var serializable = mySerializer.CanDeserialize(XmlReader.Create(new StringReader(e.Result)));

                    if (serializable)
                    {
                        var updateOptions = (UpdateOptions)mySerializer.Deserialize(new StringReader(e.Result));
                        // Recorded before the version test, so it marks a successful check whether
                        // or not an update is found.
                        DB.SetSettingValue("LastUpdateCheck", DateTime.UtcNow);

                        if (IsUpdateAvailable(updateOptions))
                        {
                            if (new Uri(updateOptions.DownloadLocation).Scheme != Uri.UriSchemeHttps)
                            {
                                // Caught by this handler's own catch, so an http download address
                                // is logged and reported, and nothing is fetched.
                                throw new Exception("ERROR: update download is not an https address: " + updateOptions.DownloadLocation);
                            }
                            var wc = new WebClient();
                            wc.OpenReadCompleted += client2_OpenReadCompleted;
                            wc.OpenReadAsync(new Uri(updateOptions.DownloadLocation));
                        }
                        else
                        {
                            DB.SetSettingValue("UpdateAvailable", bool.FalseString);
                        }
                    }
                }
                else if (e.Error != null)
                {
                    Logger.Instance.LogException(e.Error);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        static void client2_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                var pathToSave = Path.Combine(App.MyDocsPath, "PCSU_Update.exe");

                // If the read failed or was cancelled, reading e.Result throws, and the catch logs
                // and reports it.
                using var reader = new BinaryReader(e.Result);
                using var writer = new BinaryWriter(File.Create(pathToSave));

                var buffer = new byte[16384];

                while (true)
                {
                    // Copies up to 16384 bytes at a time until Read returns 0 at the end of the
                    // stream.
                    var iBytes = reader.Read(buffer, 0, buffer.Length);

                    if (iBytes == 0)
                    {
                        break;
                    }

                    writer.Write(buffer, 0, iBytes);
                }

                // Closed explicitly so that the file is complete on disk before the flag below
                // announces it.
                writer.Close();

                App.IsUpdateReady = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        public static bool IsUpdateAvailable(UpdateOptions updateOptions)
        {
            if (updateOptions == null)
            {
                return false;
            }
             
            // Compare online version with current version.
            return IsFirstVersionHigher(updateOptions.VersionNumber, App.Version);
        }

        /// <summary>
        /// Parsing throws for a string that does not have two to four numeric parts. Missing parts
        /// count as lower, so "2.0.0" is higher than "2.0", and "2.1" is higher than "2.0.5".
        /// </summary>
        public static bool IsFirstVersionHigher(string s1, string s2)
        {
            var v1 = new Version(s1);
            var v2 = new Version(s2);
            return v1 > v2;
        }
    }
}
