// Test-only launcher: switches the Unity IAP stand-in to paid, then runs the player's Main with the same arguments.
using System.Reflection;

static class PaidPlayer
{
    static int Main(string[] args)
    {
        UnityEngine.Purchasing.StandardPurchasingModule.PaidForTests = true;
        var main = typeof(Scenes).Assembly.GetType("Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        return (int)main.Invoke(null, new object[] { args });
    }
}
