// Stand-in for the phone's native plugin (not its code): ads and page views are printed, no cross promotion banner is served,
// and eras' files are kept under Application.persistentDataPath. TRAINCRISIS_ERAS_URL sets where eras are downloaded from.
using System;
using System.IO;
using UnityEngine;

public static class mobileIntegration
{
    public static string id_banner = "";
    public static string titulo = "";
    public static string descripcion = "";
    public static string PRODUCT_ID = "";

    public static void inicializar(string url, bool lite) { Console.WriteLine("mobileIntegration.inicializar " + url + (lite ? " lite" : "")); }
    public static void trackPageView(string page) { Console.WriteLine("mobileIntegration.trackPageView " + page); }
    public static void showAd() { Console.WriteLine("mobileIntegration.showAd"); }
    public static void hideAd() { Console.WriteLine("mobileIntegration.hideAd"); }
    public static void GetCrossPromotion() { id_banner = ""; }

    static string Kept(string file, int build) { return Path.Combine(Application.persistentDataPath, build + "_" + file); }

    public static bool persistentDownloadExists(string file, int build) { return File.Exists(Kept(file, build)); }

    public static string getAssetDownloadURL(string file, bool cached, int build)
    {
        if (cached) return "file://" + Kept(file, build);
        return (Environment.GetEnvironmentVariable("TRAINCRISIS_ERAS_URL") ?? "file://" + Path.Combine(AppContext.BaseDirectory, "eras") + "/") + file;
    }

    public static void savePersistentAsset(string file, byte[] bytes, int build)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllBytes(Kept(file, build), bytes);
    }
}
