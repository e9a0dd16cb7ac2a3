// 영웅 방 튜토리얼 진행 여부
public class CharRoomTutorialControll
{
    public static bool isCharRoomTutorial = false;
}
