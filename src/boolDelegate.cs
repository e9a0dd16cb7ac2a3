// 성공 여부를 넘기는 콜백
public delegate void boolDelegate(bool b);
