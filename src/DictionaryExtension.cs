using System.Collections.Generic;

// 요청 폼 만들기: new Dictionary<string, string>().addPObject(new object[]{ 키, 값 }) 를 이어 붙인다
public static class DictionaryExtension
{
    public static Dictionary<string, string> addPObject(this Dictionary<string, string> dic, object[] pair)
    {
        dic[pair[0].ToString()] = pair[1].ToString();
        return dic;
    }
}
