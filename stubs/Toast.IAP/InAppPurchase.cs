// Stand-in for Toast's InAppPurchase (billing): set up only; the game makes no purchase call, so nothing is ever paid.
namespace Toast.IAP
{
    public static class InAppPurchase
    {
        public static void Init() { }

        public static void SetDebugMode(bool on) { }
    }
}
