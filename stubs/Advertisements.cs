// Stand-in for the ad service: ready unless a test says not; an ad is a line on the console and ends at once.
namespace UnityEngine.Advertisements;

public static class Advertisement
{
    public static bool isShowing => false;
    public static bool ready = true;
    public static bool IsReady() => ready;
    public static void Show() => System.Console.WriteLine("An ad is shown.");
}
