/*
 * Makes two best-effort network calls, and each one swallows every exception so failures never
 * reach the caller. Ping sends Base64-encoded application info with a salted MD5 hash at most once
 * per day, using a marker file's creation time. CheckUpdates reads a text file with version lines
 * and writes the parsed values into ApplicationInfo.
 */
using AlbeDor.CommonEntities;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
namespace AlbeDor.Model.Tools
{
    public static class Telemetry
    {
        /// <summary>
        /// Чтобы не нагружать сервер - отмечаем посещение только раз в сутки.
        /// Для этого используем файл stuk, проверяя его дату создания
        /// </summary>
        public static void Ping()
        {
            try
            {
                var tempPath = Path.Combine(Path.GetTempPath(), "AlbeDor", "stuk");
                // Проверка существования файла stuk с датой создания не равной текущему дню
                if (File.Exists(tempPath))
                {
                    // Only the day of the month is compared. A marker made on the 5th of one month
                    // also suppresses the ping on the 5th of the next month.
                    var day = File.GetCreationTime(tempPath).Day;
                    if (day.Equals(DateTime.Now.Day)) return;
                    File.Delete(tempPath);
                }
                // The marker is recreated before sending, so a failed send still counts for that
                // day.
                File.Create(tempPath).Dispose();
                // The hash is computed over the encoded payload, not the raw info string.
                var pdLoad = Base64Encode(LCApplication.Instance.GetInfoAsString());
                var request = WebRequest.Create("https://vendor.example/telemetry/stuk2.php?token=TOKEN_PLACEHOLDER&data=" +
                                                  pdLoad + "&hash=" + GetHashWithSalt(pdLoad));
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                request.Proxy = proxy;
                request.Method = "GET";
                request.Proxy = null;
                // The timeout is 500 milliseconds.
                request.Timeout = 500;
                request.ContentType = "text/plain";

                var cookie = new Cookie("beget", "begetok") { Domain = "vendor.example" };
                (request as HttpWebRequest).CookieContainer = new CookieContainer();
                (request as HttpWebRequest).CookieContainer.Add(cookie);
                // The response task is not awaited, so Ping returns without waiting for the
                // server.
                request.GetResponseAsync();
            }
            catch (Exception) { }
        }

        public static void CheckUpdates()
        {
            try
            {
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                var request = WebRequest.Create($@"https://cdn.vendor.example/version.txt");
                request.Proxy = proxy;
                request.Timeout = 500;
                string txt;
                // A synchronous GET limited to 500 milliseconds. A timeout or an HTTP error ends
                // up in the empty catch.
                using var response = request.GetResponse();
                using var stream = response.GetResponseStream();
                if (stream != null)
                {
                    using var sr = new StreamReader(stream);
                    txt = sr.ReadToEnd();
                    ParseUpdateTxt(txt);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The expected format is a version on line one, a download URL on line two, and an
        /// optional display version on line three. Text with fewer than two lines is ignored.
        /// </summary>
        private static void ParseUpdateTxt(string txt)
        {
            var strings = txt.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            if (strings.Length < 2)
            {
                return;
            }
            var verInstalled = new System.Version(LCApplication.Instance.ApplicationInfo.ApplicationVersion);
            Version verOnline;
            try
            {
                // If the first line is not a valid version, the method returns before changing
                // ApplicationInfo.
                verOnline = new System.Version(strings[0]);
            }
            catch (Exception)
            {
                return;
            }
            // ActualVersion is set even when no update is available.
            LCApplication.Instance.ApplicationInfo.ActualVersion = strings.Length > 2 ? strings[2] : verOnline.ToString();

            // An update is flagged only when the installed version is lower. For example,
            // installed 1.2.0 against online 1.3 compares minor 2 with 3, gives -1, and stores
            // line two as the URL.
            if (verInstalled.CompareTo(verOnline) == -1)
            {
                LCApplication.Instance.ApplicationInfo.DownloadFileUrl = strings[1];
                LCApplication.Instance.ApplicationInfo.UpdateAvailable = true;
            }
        }

        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        private static string GetHashWithSalt(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hashedBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("SALT_PLACEHOLDER" + input));
                // Each byte becomes two lowercase hex digits, giving a 32-character string.
                return hashedBytes.Aggregate("", (current, b) => current + b.ToString("x2"));
            }
        }
    }
}
