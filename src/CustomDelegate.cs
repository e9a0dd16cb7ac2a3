// 인자 없는 콜백: 팝업 버튼, 요청 성공/실패 알림
public delegate void CustomDelegate();
