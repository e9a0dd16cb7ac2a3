// 창 닫기 델리게이트 모음: UI 창들이 Start에서 close를 등록하고, 씬 이동/연출 전에 한 번에 닫는다
public static class DelegateWizard
{
    public static CustomDelegate uiAllWindowClose;
}
