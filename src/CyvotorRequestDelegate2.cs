using System.Collections.Generic;

// 광산 라인 요청 성공 콜백: 라인 번호와 응답 JSON을 읽은 사전
public delegate void CyvotorRequestDelegate2(int nLine, Dictionary<string, object> recvDic);
