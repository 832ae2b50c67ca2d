// Stand-in for Unity IAP (UnityEngine.Purchasing): the switch with which a test, and only a test, makes the
// billing stand-in answer purchases paid, with a Google Play shaped test receipt for the app PackageName.
// Off by default.
namespace UnityEngine.Purchasing
{
    public static class TestBillingSwitch
    {
        public static bool AnswerPaid { get; set; }

        public static string PackageName { get; set; } = string.Empty;
    }
}
