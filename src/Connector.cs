/*
 * Polls internet reachability once a second and appends a numbered, timestamped entry to a log
 * file whenever the check fails. StartInternetCheck creates the folder and file, then starts a
 * timer whose handler tries to open a web page, where any exception counts as disconnected.
 * Entries are written under a shared lock. A separator line precedes an entry when more than two
 * seconds have passed since the previous one, which groups bursts of failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Timers;

namespace InternetConnection
{
    public class Connector
    {
        int count = 1;
        private static string directory = @"c:\InternetCheck";
        private static string filePath = $@"{ directory }\InternetConnectionLog.txt";
        
        private static DateTime oldDateTime = new DateTime();
        private static object logLock = new object();

        public bool CheckIfInternetConnected()
        {
            try
            {
                // Only opening the stream matters. DNS, connection or HTTP errors throw and fall
                // to the catch.
                using (var client = new WebClient())
                using (var stream = client.OpenRead("http://www.google.com"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        private string RaiseAlertMessage()
        {
            string message = "Internet Not Connected";
            LogErrorMessage(message);
            return message;
        }

        private void LogErrorMessage(string error)
        {
            try
            {
                // Timer ticks run on pool threads and can overlap, so the lock guards count,
                // oldDateTime and the file.
                lock (logLock)
                if (string.IsNullOrEmpty(error)==false)
                {
                    var dtNow = DateTime.Now;
                    // For example, failures at 10:00:00 and 10:00:01 share one block, while one at
                    // 10:00:05 starts a new block. The first entry always gets a separator because
                    // oldDateTime starts at DateTime.MinValue.
                    if (dtNow.Subtract(oldDateTime) > System.TimeSpan.FromSeconds(2))
                    {
                        var filelines = new List<string>() { "==========================================================================" };
                        File.AppendAllLines(filePath, filelines);
                    }
                    oldDateTime = dtNow;
                    
                    var lines = new List<string>() { "\n" + count.ToString() + ".  "+dtNow.ToString("MM/dd/yyyy HH:mm:ss:fff") + "   " + error };
                    File.AppendAllLines(filePath, lines);
                    count++;
                }
            }
            catch (Exception)
            {
            }
        }

        public void StartInternetCheck()
        {
            if (Directory.Exists(directory) == false)
                Directory.CreateDirectory(directory);

            if (File.Exists(filePath) == false)
                File.Create(filePath).Dispose();

            var timer = new System.Timers.Timer();
            timer.Interval = 1000;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Start();

        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!CheckIfInternetConnected())
            {
                RaiseAlertMessage();
            }
        }

    }
}
