// 튜토리얼 씬의 영웅/추종자 걷기: 왕국과 같다
public class TutorialDefenceNavMove : MainNavMove
{
}
