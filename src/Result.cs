namespace REST
{
    // 서버 응답: HTTP 상태 코드와 본문
    public class Result
    {
        public int StatusCode;
        public string Text;

        public override string ToString()
        {
            return Text;
        }
    }
}
