// Stand-in for the ad service: always ready; Show says on the console that an ad is shown, and it ends at once.
namespace UnityEngine.Advertisements;

public static class Advertisement
{
    public static bool isShowing => false;
    public static bool IsReady() => true;
    public static void Show() => System.Console.WriteLine("An ad is shown.");
}
