using System.Globalization;

// Char가 System.Char를 가리는 곳(LoginScene 닉네임 검사)에서 쓰는 글자 분류
public partial class Char
{
    public static UnicodeCategory GetUnicodeCategory(char c)
    {
        return char.GetUnicodeCategory(c);
    }
}
