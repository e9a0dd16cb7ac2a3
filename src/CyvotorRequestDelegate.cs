using System.Collections.Generic;

// 요청 성공 콜백: 응답 JSON을 읽은 사전
public delegate void CyvotorRequestDelegate(Dictionary<string, object> recvDic);
