/*
 * Wraps RESTClient.Api in two overloads that log the query, method and response text, then route
 * the result by HTTP status. In both, a 401 stops game loading, wipes and saves PlayerPrefs, loads
 * the login scene and hides the loading UI, and no delegate is called. The first overload gives
 * every other status to one delegate; the second splits success from failure.
 */
using System.Collections.Generic;

using UnityEngine;

public class LWClientApi
{
    public static void api(string query, REST.HTTPMethod method, Dictionary<string, string> formData, ApiDelegate resultDel)
    {
        RESTClient.Api(query, method, result =>
        {
            Debug.Log(query + " " + method);
            Debug.Log(result.Text);
            // Every status except 401, error codes included, reaches resultDel, so its caller has
            // to check the code itself.
            if (result.StatusCode == 401)
            {
                UserData.my.GameLoadStop();
                Debug.Log("401");
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
                LevelLoader.My.LoadLevel("LoginScene");
                GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
            }
            else
            {
                if (resultDel != null)
                {
                    resultDel(result.StatusCode, result.Text);
                }
            }

        }, formData);
    }
    public static void api (string query,REST.HTTPMethod method,Dictionary<string,string> formData,ApiDelegate successDel, ApiDelegate failDel)
    {
        RESTClient.Api(query, method, result =>
        {
            Debug.Log(query + " " + method);
           Debug.Log(result.Text);
           // Only an exact 200 counts as success; any other non-401 code, including other 2xx
           // codes, goes to failDel.
           if (result.StatusCode == 200)
            {
                if (successDel != null)
                {
                    successDel(result.StatusCode, result.Text);
                }
            }else if(result.StatusCode == 401)
            {
                UserData.my.GameLoadStop();
                Debug.Log("401");
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
                LevelLoader.My.LoadLevel("LoginScene");
                GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
            }
            else
            {
                if (failDel != null)
                {
                    failDel(result.StatusCode, result.Text);
                }
            }
        }, formData);

    }
}
