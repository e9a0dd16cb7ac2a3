// PublicPopup.PopupType: 예전 이름의 팝업 종류. noButton은 열린 팝업이 없는 상태(PublicPopUpType.non)
public partial class PublicPopup
{
    public static class PopupType
    {
        public const PublicPopUpType noButton = PublicPopUpType.non;
    }
}
