// 인덱스(인벤토리 위치, 라인 번호, 실패는 -1)를 넘기는 콜백
public delegate void IndexDelegate(int index);
