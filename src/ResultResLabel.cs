// 결과 화면 자원 숫자: 잠시 뒤 0부터 받은 값까지 올라간다
public class ResultResLabel : LabelUPEffect
{
    private int nValue;

    public void labelset(int value, float fDelay)
    {
        nValue = value;
        labelSet(0);
        Invoke("countUp", fDelay);
    }

    void countUp()
    {
        labelNumUpEffect(0, nValue);
    }
}
