// Stand-in for Toast's InAppPurchase (billing): nothing is ever paid; a purchase is answered with no payment.
namespace Toast.IAP
{
    public static class InAppPurchase
    {
        public static void Init() { }

        public static void SetDebugMode(bool on) { }

        // 결제 요청 (Charge_Popup): 결제 번호도 영수증도 없는 답 = 결제되지 않음
        public static void RequestPurchase(string itemId, System.Action<string> onResult)
        {
            onResult("{\"paymentSeq\":null,\"purchaseToken\":null}");
        }
    }
}
