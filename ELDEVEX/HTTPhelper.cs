/*
 * Fetches text and binary files over HTTP with fixed request headers. Two methods read a whole
 * response body into a string: one from a fixed release URL, one from a given URI. The third saves
 * a download straight to disk under a temporary directory.
 */
using System;
using System.Net;
using System.IO;

namespace ELDEVEX
{
    public class HTTPhelper
    {

        public static string GetVersion()
        {
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create("http://updates.example/eldevex_dev/releases/current.xml");
            req.Method = "GET";
            req.ContentType = "application/x-www-form-urlencoded";
            req.UserAgent = "ELDEVEX Configurator 1.00";

            StreamReader reader = new StreamReader(req.GetResponse().GetResponseStream());
            string text = reader.ReadToEnd();
            reader.Close();
            req.GetResponse().Close();
            return text;
        }

        public static string DownloadTextFile(Uri url)
        {
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url.AbsoluteUri);
            req.Method = "GET";
            req.ContentType = "application/x-www-form-urlencoded";
            req.UserAgent = "ELDEVEX Configurator 1.00";


            StreamReader reader = new StreamReader(req.GetResponse().GetResponseStream());
            string text = reader.ReadToEnd();
            reader.Close();
            req.GetResponse().Close();
            return text;
        }

        public static void DownloadBinaryFile(Uri url, string fileName, string tempPath)
        {
            using (WebClient webClient = new WebClient())
            {
                // The path is built by plain concatenation before Path.Combine, so tempPath must
                // end with a separator, and forward slashes in fileName become backslashes; for
                // example "C:\tmp\" and "fw/a.hex" give "C:\tmp\fw\a.hex".
                webClient.DownloadFile(url, System.IO.Path.Combine(tempPath + fileName.Replace('/', '\\')));
            }
        }
        

    }
}
