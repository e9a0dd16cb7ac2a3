// 검은 화면 전환으로 씬을 읽는다 (씬은 다음 프레임에 바뀐다)
public static class BlackScreenLoad
{
    public static void levelLoad(string strLevelName)
    {
        LevelLoader.My.LoadLevel(strLevelName);
    }
}
