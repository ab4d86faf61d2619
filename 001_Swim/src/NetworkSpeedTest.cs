using System;
using System.Net;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class NetworkSpeedTest
{
    private static List<KeyValuePair<int, double>> internetSpeed = new List<KeyValuePair<int, double>>(); // Ölçümün saatini ve indirme hızını tutmak için bir liste

    /// <summary>
    /// The file downloaded to measure the speed; a host may point it elsewhere.
    /// </summary>
    public static string DownloadAddress = "http://dl.google.com/googletalk/googletalk-setup.exe";

    public static void MeasureNetworkSpeed(DateTime now)
    {
        WebClient client = new WebClient();
        Uri uri = new Uri(DownloadAddress);
        double a = (double)System.Environment.TickCount; // Zaman değerini ölçmek için Environment.TickCount değerini kullanıyorum.
        // Blocking call: the calling thread waits for the whole download, and the elapsed time
        // also includes writing the file to disk. The file is named after now.Ticks so each run
        // writes a fresh path.
        client.DownloadFile(uri, Application.persistentDataPath + "/" + now.Ticks);
        double b = System.Environment.TickCount;
        // Milisaniye cinsinden ölçülmüş zamanı saniyeye çevirmek için 1000'e bölüyorum.
        double secondElapsed = Math.Floor(b - a) / 1000;
        // The size is fixed at 1024 regardless of what was downloaded. Example: 2000 ms gives 1024
        // / 2 = 512, then 0.5. A zero elapsed time makes this Infinity.
        double speedKbps = Math.Round(1024 / secondElapsed);  // İndirme hızını KiloBytes cinsinden hesapladım.
        double speedMbps = speedKbps / 1024; // İndirme hızını MegaBytes cinsinden hesapladım.
        internetSpeed.Add(new KeyValuePair<int, double>(now.Hour, speedMbps)); // İndirme hızını ve saatini internetSpeed listesine ekledim.   

        if (internetSpeed.Count > 20)
        { // internetSpeed listesinin tutacağı maksimum değer 20 ile sınırlandırdım.
            // Removes the oldest reading, keeping at most 20 in insertion order.
            internetSpeed.Remove(internetSpeed.First()); // Liste içerisindeki en eski değeri silmek için Remove metodunu kullanıyorum.
        }
        // Runs only if the download did not throw.
        client.Dispose();

        // İndirilen dosyayı siliyorum.
        try { File.Delete(Application.persistentDataPath + "/" + now.Ticks); }
        catch (Exception) { }
        
    }
}
