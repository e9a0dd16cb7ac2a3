// 스테이지 클리어 기록 (값을 쓰는 곳이 없다)
namespace cInterval
{
    public enum ClearType { }
}
