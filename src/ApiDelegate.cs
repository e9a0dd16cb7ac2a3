// REST 응답 콜백: 상태 코드와 본문
public delegate void ApiDelegate(int statusCode, string text);
