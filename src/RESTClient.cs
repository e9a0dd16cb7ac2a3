/*
 * Sends HTTP requests to the configured host through one shared HttpClient, created lazily by Init
 * or on the first send. Api puts form data in the query string for GET or in the body otherwise.
 * JsonApi posts JSON and, on a 500 carrying errCode, replaces the status with that code. Send
 * attaches the token, awaits the response and hands the Result to the callback through
 * Engine.PostExpected, after registering with Engine.Expect.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using REST;
using UnityEngine;

// 게임 서버(Settings.Instance.Host) 통신: 요청을 보내고 응답을 메인 루프에서 콜백으로 넘긴다.
// 로그인 토큰(UserData.UserSaveData.Uuid)은 Authorization 헤더로 보낸다.
public class RESTClient
{
    private static HttpClient client;

    public static bool IsInitialized
    {
        get { return client != null; }
    }

    public static void Init(Action callback)
    {
        if (client == null)
            client = new HttpClient();
        if (callback != null)
            callback();
    }

    // GET 은 formData 를 주소 뒤에, 나머지는 본문에 form 으로 싣는다
    public static void Api(string query, HTTPMethod method, Action<Result> callback, Dictionary<string, string> formData)
    {
        // Strips the enum prefix, e.g. HTTPMethod_POST becomes "POST".
        string name = method.ToString().Replace("HTTPMethod_", string.Empty);
        FormUrlEncodedContent form = new FormUrlEncodedContent(formData ?? new Dictionary<string, string>());
        // The leading '/' is trimmed, so "/user/login" is appended to Host as "user/login".
        string url = Settings.Instance.Host + query.TrimStart('/');
        if (name == "GET")
            Send(new HttpRequestMessage(HttpMethod.Get, url + "?" + form.ReadAsStringAsync().Result), callback);
        else
            Send(new HttpRequestMessage(new HttpMethod(name), url) { Content = form }, callback);
    }

    // 거절이면 코드는 서버의 errCode (DefenceDeckUI 가 1026, 1029 로 가른다)
    public static void JsonApi(string query, string jsonString, Action<Result> callback)
    {
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Settings.Instance.Host + query.TrimStart('/'));
        request.Content = new StringContent(jsonString, Encoding.UTF8, "application/json");
        Send(request, result =>
        {
            // Only 500 bodies are parsed; any other status passes through unchanged.
            Dictionary<string, object> refusal = result.StatusCode == 500 ? JsonParser.jsonReader(result.Text) : null;
            if (refusal != null && refusal.ContainsKey("errCode"))
                result.StatusCode = (int)refusal["errCode"];
            callback(result);
        });
    }

    private static async void Send(HttpRequestMessage request, Action<Result> callback)
    {
        // Makes sending work even if Init was never called.
        Init(null);
        Result result = new Result();
        // The token is sent only once a save exists, as the raw Uuid with no scheme.
        if (UserData.UserSaveData != null)
            request.Headers.TryAddWithoutValidation("Authorization", UserData.UserSaveData.Uuid);
        Engine.Expect();
        try
        {
            HttpResponseMessage response = await client.SendAsync(request);
            result.StatusCode = (int)response.StatusCode;
            result.Text = await response.Content.ReadAsStringAsync();
        }
        catch (Exception e)
        {
            // A transport failure is reported as 400 with the exception message as Text. Because
            // it is caught, PostExpected is still reached after Expect.
            result.StatusCode = 400;
            result.Text = e.Message;
        }
        Engine.PostExpected(() =>
        {
            if (callback != null)
                callback(result);
        });
    }
}
