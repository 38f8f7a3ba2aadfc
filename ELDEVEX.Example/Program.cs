/*
 * Prints the library version, the current release and the text at args[0], saves args[1] into the
 * temp folder under its URL file name, names the firmware in args[2] by MD5, then starts the
 * updater.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ELDEVEX.Example
{
    static class Program
    {
        // ELDEVEX.Example.exe TEXT_URL BINARY_URL FIRMWARE_FILE, run from the folder that holds ELDEVEX_config_updater.exe
        static void Main(string[] args)
        {
            Console.WriteLine("ELDEVEX " + Version.Current);
            Console.WriteLine("Current release: " + HTTPhelper.GetVersion());
            Console.WriteLine(HTTPhelper.DownloadTextFile(new Uri(args[0])));

            Uri binary = new Uri(args[1]);
            string fileName = Path.GetFileName(binary.LocalPath);
            HTTPhelper.DownloadBinaryFile(binary, fileName, Path.GetTempPath());
            Console.WriteLine("Saved " + Path.GetTempPath() + fileName);

            using (MD5 md5 = MD5.Create())
            {
                // BitConverter gives uppercase hex pairs joined by dashes, such as "AB-01", and
                // removing the dashes leaves "AB01", a 32-character hash for IdentifyFirmware.
                string hash = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(args[2]))).Replace("-", "");
                Console.WriteLine("Firmware: " + Updater.IdentifyFirmware(hash));
            }

            Updater.StartUpdaterProcess();
        }
    }
}
