/*
 * Sends the player's game actions to the server and turns the replies into UI updates: item and
 * follower combines, mine, castle and territory upgrades, paid charges, diamond trades and event
 * gacha. Most methods call LWClientApi.api with a path ending in UserData.UserSaveData.Uuid and a
 * string dictionary of form fields. On success they give the caller parsed JSON, an index or a
 * bare callback, and on failure they show the server's errMsg or a localized message through
 * PublicPopup. Several failure handlers also hide a WaitFilter object under the GameScene or
 * Castle UI Root, so a caller that shows that overlay before sending relies on those handlers to
 * clear it. The combine requests and RequestTrade use CLogicClients.Instance.simulate, which hands
 * back a JSON string directly, and RequestTrade edits the local resource totals itself. JsonApi
 * posts a raw JSON body and answers a 401 status by clearing saved preferences and returning to
 * the login scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using REST;

/// <summary>
/// Holds only static methods and no fields, so none of its behaviour depends on an instance being
/// attached in a scene.
/// </summary>
public class CyvotorRequests : MonoBehaviour
{
    /// <summary>
    /// Generic request for a path the caller builds; no Uuid is appended here. On success the body
    /// is parsed and handed to Recved before the BrisaDex WaitFilter is hidden. On failure the
    /// ArmoryUI panel and its BackButton are shown again so the player can leave, an error popup
    /// opens when the body parses, and the WaitFilter is hidden either way.
    /// </summary>
    public static void RequestRestApi(string strProtocol, REST.HTTPMethod type, Dictionary<string/*key*/, string/*value*/> RequestValues, CyvotorRequestDelegate Recved)
    {
        LWClientApi.api(strProtocol, type, RequestValues, (int code, string jsonString) =>
        {
            Recved(JsonParser.jsonReader(jsonString));
            GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
        },
        (int code, string jsonString) =>
        {
            Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
            if (json != null)
            {
                GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").gameObject.SetActive(true);
                GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").transform.FindChild("BackButton").gameObject.SetActive(true);

                // The failure body must carry both errCode and errMsg keys, since both are read
                // through the indexer. Code 1103 shows a localized in-code text, and every other
                // code shows the server's own errMsg.
                switch (json["errCode"].ToString())
                {
                    case "1103":
                        PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("합성에 필요한 소유주의 명예가 충분하지 않거나,\\n 합성 한계등급을 초과하는 요청입니다."));
                        break;
                    default:
                        PublicPopup.okPopupOpen(json["errMsg"].ToString());
                        break;
                }
            }
            // Sits outside the null check, so the waiting overlay is cleared even when the failure
            // body cannot be parsed.
            GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
        }
        );
    }

    /// <summary>
    /// Posts the two item keys as i_keyA and i_keyB to user/item/combine through the simulate
    /// client; RequestItemCompose below builds the same path and fields.
    /// </summary>
    public static void RequestItemEvo(string i_keyA, string i_keyB, CyvotorRequestDelegate evoAni)      // 무기 + 무기 진화요청
    {
        Dictionary<string, string> RequestValues = new Dictionary<string, string>() { { "i_keyA", i_keyA }, { "i_keyB", i_keyB } };
        string strJsonResult = CLogicClients.Instance.simulate("user/item/combine", HTTPMethod.POST, RequestValues);
    }

    public static void RequestItemCompose(string i_keyA, string i_keyB, CyvotorRequestDelegate evoAni)   // 무기 + 일반 합성 요청
    {
        Dictionary<string, string> RequestValues = new Dictionary<string, string>() { { "i_keyA", i_keyA }, { "i_keyB", i_keyB } };
        string strJsonResult = CLogicClients.Instance.simulate("user/item/combine", HTTPMethod.POST, RequestValues);
    }

    /// <summary>
    /// Sends the two follower keys as f_keyA and f_keyB to user/follower/combine and returns the
    /// JSON string that simulate produces, leaving all parsing to the caller.
    /// </summary>
    public static string RequestFollowerCombine(int nResultIndex, string f_keyA, string f_keyB, ApiDelegate del = null, ApiDelegate fail = null)
    {
        Dictionary<string, string> RequestValues = new Dictionary<string, string>() { { "f_keyA", f_keyA }, { "f_keyB", f_keyB } };
        string strJsonResult = CLogicClients.Instance.simulate("user/follower/combine", HTTPMethod.POST, RequestValues);
        return strJsonResult;
    }

    /// <summary>
    /// Gathers one mine storage line. The line number travels as the m_seq field (3 becomes "3")
    /// and comes back to evoAni together with the parsed reply, so one callback can serve every
    /// line. Failure shows errMsg but touches no WaitFilter.
    /// </summary>
    public static void RequestGoldGet(int nLineNum, CyvotorRequestDelegate2 evoAni)
    {
        LWClientApi.api("user/mine/storage/gather/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>() { { "m_seq", "" + nLineNum } },
            (int code, string jsonString) =>
            {
                evoAni(nLineNum, JsonParser.jsonReader(jsonString));
            },
            (int code, string jsonString) =>
            {
                Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
                if (json != null)
                {
                    PublicPopup.okPopupOpen(json["errMsg"].ToString());
                }
            });
    }

    /// <summary>
    /// Sends an empty body, and success only calls del, so the caller must reload any changed data
    /// itself. Failure shows errMsg when the body parses and then hides the Castle UI Root
    /// WaitFilter.
    /// </summary>
    public static void RequestMineLevelUp(CustomDelegate del)
    {
        LWClientApi.api("user/mine/levelup/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>(),
            (int code, string jsonString) =>
            {
                del();
            },
            (int code, string jsonString) =>
            {
                Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
                if (json != null)
                {
                    PublicPopup.okPopupOpen(json["errMsg"].ToString());
                }

                GameObject.Find("Castle UI Root").transform.FindChild("WaitFilter").gameObject.SetActive(false);
            });
    }

    public static void RequestGateRepair(CyvotorRequestDelegate Recved)
    {
        LWClientApi.api("user/defence/castleGate/repair/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>(),
            (int code, string jsonString) =>
            {
                Recved(JsonParser.jsonReader(jsonString));
            },
            (int code, string jsonString) =>
            {
                // Branches on the code argument of the callback, not on an errCode inside the
                // body. Codes 1072 and 1073 get localized texts; any other code shows no popup,
                // though the WaitFilter is still hidden.
                if (code == 1072)
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("성문의 체력이 MAX 상태이므로\\n 수리할 수 없습니다."));
                }
                else if (code == 1073)
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("성문 수리에 필요한 골드가\\n 충분하지 않습니다."));
                }
                GameObject.Find("Castle UI Root").transform.FindChild("WaitFilter").gameObject.SetActive(false);
            }
            );
    }

    /// <summary>
    /// Same shape as RequestMineLevelUp, for user/rampart/levelUp: empty body, bare callback on
    /// success, and on failure an errMsg popup with the Castle UI Root WaitFilter hidden.
    /// </summary>
    public static void RequestRampartLevelUp(CustomDelegate del)
    {
        LWClientApi.api("user/rampart/levelUp/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>(),
            (int code, string jsonString) =>
            {
                del();
            },
            (int code, string jsonString) =>
            {
                Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
                if (json != null)
                {
                    PublicPopup.okPopupOpen(json["errMsg"].ToString());
                }
                GameObject.Find("Castle UI Root").transform.FindChild("WaitFilter").gameObject.SetActive(false);
            });
    }
    /// <summary>
    /// Matches the rampart request except for the path user/castleGate/levelUp.
    /// </summary>
    public static void RequestGateLevelUp(CustomDelegate del)
    {
        LWClientApi.api("user/castleGate/levelUp/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>(),
            (int code, string jsonString) =>
            {
                del();
            },
            (int code, string jsonString) =>
            {
                Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
                if (json != null)
                {
                    PublicPopup.okPopupOpen(json["errMsg"].ToString());
                }
                GameObject.Find("Castle UI Root").transform.FindChild("WaitFilter").gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Matches the rampart request except for the path user/field/levelUp.
    /// </summary>
    public static void RequestFieldLevelUp(CustomDelegate del)
    {
        LWClientApi.api("user/field/levelUp/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>(),
            (int code, string jsonString) =>
            {
                del();
            },
            (int code, string jsonString) =>
            {
                Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
                if (json != null)
                {
                    PublicPopup.okPopupOpen(json["errMsg"].ToString());
                }
                GameObject.Find("Castle UI Root").transform.FindChild("WaitFilter").gameObject.SetActive(false);
            });
    }


    /// <summary>
    /// Unlike the other castle level-ups, passes the parsed reply to Recved so the caller can read
    /// the result from it. Failure handling matches the rampart request.
    /// </summary>
    public static void RequestTerritoryLevelup(CyvotorRequestDelegate Recved)
    {
        LWClientApi.api("user/territory/levelUp/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>(),
            (int code, string jsonString) =>
            {
                Recved(JsonParser.jsonReader(jsonString));
            },
            (int code, string jsonString) =>
            {
                Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
                if (json != null)
                {
                    PublicPopup.okPopupOpen(json["errMsg"].ToString());
                }
                GameObject.Find("Castle UI Root").transform.FindChild("WaitFilter").gameObject.SetActive(false);
            }
            );
    }

    /// <summary>
    /// Sends the wanted level as a string field to the territory levelUp/test path. Its failure
    /// handler shows errMsg but hides no WaitFilter, so a caller that showed one must clear it
    /// itself.
    /// </summary>
    public static void RequestTerritoryLevelupTemp(string level, CyvotorRequestDelegate Recved)
    {
        LWClientApi.api("user/territory/levelUp/test/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>() { {"level", level} },
            (int code, string jsonString) =>
            {
                Recved(JsonParser.jsonReader(jsonString));
            },
            (int code, string jsonString) =>
            {
                Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
                if (json != null)
                {
                    PublicPopup.okPopupOpen(json["errMsg"].ToString());
                }
            }
            );
    }

    public static void RequestMineStart(CyvotorRequestDelegate Recved)
    {
    }

    /// <summary>
    /// Raises the storage level of mine line nLine, sent as m_seq. Success passes only nLine back
    /// to Recved and drops the response body; failure shows errMsg and hides no WaitFilter.
    /// </summary>
    public static void RequestGoldCartExtention(int nLine, IndexDelegate Recved)
    {
        LWClientApi.api("user/mine/storage/levelup/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>() { {"m_seq", nLine.ToString()} },
            (int code, string jsonString) =>
            {
                Recved(nLine);
            },
            (int code, string jsonString) =>
            {
                Dictionary<string, object> json = JsonParser.jsonReader(jsonString);
                if (json != null)
                {
                    PublicPopup.okPopupOpen(json["errMsg"].ToString());
                }
            });
    }

    /*
     *                                                                                         
     * 공통 함수
     *                                                                                         
     */

    public static void JsonApi(string query, string jsonString, ApiDelegate successDel, ApiDelegate failDel)
    {
        // Posts a raw JSON string through RESTClient.JsonApi and logs every result. Status 200
        // goes to successDel, 401 ends the session, and any other status goes to failDel; either
        // delegate may be null. The delegates receive the status code and result.ToString(), not
        // parsed JSON, and on a 401 neither of them runs.
        RESTClient.JsonApi(query, jsonString, (Result result) =>
        {
            SI_Mgr.SystemLog(result.ToString());

            if (200 == result.StatusCode)
            {
                //성공시
                if (null != successDel)
                    successDel(result.StatusCode, result.ToString());
            }
            else if (401 == result.StatusCode)
            {
                UserData.my.GameLoadStop();

                // DeleteAll removes every PlayerPrefs key, not only login data, so all locally
                // saved settings are lost on a 401.
                PlayerPrefs.DeleteAll();

                LevelLoader.My.LoadLevel("LoginScene");
                GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
            }
            else
            {
                if (null != failDel)
                    failDel(result.StatusCode, result.ToString());
            }
        });
    }

    public static void RequestCharge(int nIndex, string json, CyvotorRequestDelegate success, ApiDelegate fail)
    {
        // Parses the purchase JSON and returns early with an error popup when both paymentSeq and
        // purchaseToken are null. Both keys must exist in the parsed object, since the indexer
        // reads them.
        Dictionary<string, object> dicJson = JsonParser.jsonReader(json);
        if (null == dicJson["paymentSeq"] && null == dicJson["purchaseToken"])
        {
            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("과금 요청에 오류가 발생하였습니다.\\n 잠시 후 다시 시도해 주십시오."));
            return;
        }

        // Sends index, paymentSeq and the purchase token under the field name token. Success hands
        // parsed JSON to success; failure passes the raw code and body to fail with no popup, so
        // fail must report the error.
        LWClientApi.api("user/shop/goods/charge/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.POST, new Dictionary<string, string>() { { "index", nIndex.ToString() }, { "paymentSeq", dicJson["paymentSeq"].ToString() }, { "token", dicJson["purchaseToken"].ToString() } },
            (int code, string jsonString) =>
            {
                success(JsonParser.jsonReader(jsonString));
            },
            (int code, string jsonString) =>
            {
                fail(code, jsonString);
            });
    }

    public static void RequestTrade(int nIndex)
    {
        // Reads the current diamond, gold and honor (famePoind) totals once; each case edits these
        // local copies and writes them back with resourcesSet.
        int nDia = UserData.userInfo.resourcesGet(ResourcesName.diamond);
        int nGold = UserData.userInfo.resourcesGet(ResourcesName.gold);
        int nHonor = UserData.userInfo.resourcesGet(ResourcesName.famePoind);
        Debug.Log("RequestTrade 377 nIndex=" + nIndex + " nDia=" + nDia + " nGold=" + nGold + " nHonor=" + nHonor);

        // Indexes 5 to 8 trade diamonds for gold (20 for 4000, 50 for 10000, 300 for 60000, 600
        // for 120000). Indexes 9 to 12 trade diamonds for honor (20 for 1300, 50 for 3200, 300 for
        // 20000, 600 for 40000). Any other index changes nothing but still refreshes the UI below.
        // Example: index 6 with 70 diamonds and 500 gold leaves 20 diamonds and 10500 gold.
        switch (nIndex)
        {
            case 5:
                // The check uses >=, so an exact balance is allowed: 20 diamonds for index 5
                // leaves 0.
                if (nDia >= 20)
                {
                    nGold += 4000;
                    UserData.userInfo.resourcesSet(ResourcesName.gold, nGold);
                    nDia -= 20;
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, nDia);
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("환전에 성공하였습니다."));
                }
                else
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("거래에 필요한 재화가 부족합니다."));
                }
                // Reports the trade to user/charge/gold, with goods as the gold amount and price
                // as the diamond cost, both sent as strings.
                CLogicClients.Instance.simulate("user/charge/gold", HTTPMethod.POST, new Dictionary<string, string>() { { "goods", "" + 4000 }, { "price", "" + 20 } });
                break;

            case 6:
                if (nDia >= 50)
                {
                    nGold += 10000;
                    nDia -= 50;
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, nDia);
                    UserData.userInfo.resourcesSet(ResourcesName.gold, nGold);
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("환전에 성공하였습니다."));
                }
                else
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("거래에 필요한 재화가 부족합니다."));
                }
                CLogicClients.Instance.simulate("user/charge/gold", HTTPMethod.POST, new Dictionary<string, string>() { { "goods", "" + 10000 }, { "price", "" + 50 } });
                break;

            case 7:
                if (nDia >= 300)
                {
                    nGold += 60000;
                    nDia -= 300;
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, nDia);
                    UserData.userInfo.resourcesSet(ResourcesName.gold, nGold);
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("환전에 성공하였습니다."));
                }
                else
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("거래에 필요한 재화가 부족합니다."));
                }
                CLogicClients.Instance.simulate("user/charge/gold", HTTPMethod.POST, new Dictionary<string, string>() { { "goods", "" + 60000 }, { "price", "" + 300 } });
                break;
            case 8:
                if (nDia >= 600)
                {
                    nGold += 120000;
                    nDia -= 600;
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, nDia);
                    UserData.userInfo.resourcesSet(ResourcesName.gold, nGold);
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("환전에 성공하였습니다."));
                }
                else
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("거래에 필요한 재화가 부족합니다."));
                }
                CLogicClients.Instance.simulate("user/charge/gold", HTTPMethod.POST, new Dictionary<string, string>() { { "goods", "" + 120000 }, { "price", "" + 600 } });
                break;

            case 9:
                if (nDia >= 20)
                {
                    nHonor += 1300;
                    nDia -= 20;
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, nDia);
                    UserData.userInfo.resourcesSet(ResourcesName.famePoind, nHonor);
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("구매에 성공하였습니다."));
                }
                else
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("거래에 필요한 재화가 부족합니다."));
                }
                // Honor trades report to user/charge/honor with the same goods and price fields.
                CLogicClients.Instance.simulate("user/charge/honor", HTTPMethod.POST, new Dictionary<string, string>() { { "goods", "" + 1300 }, { "price", "" + 20 } });
                break;
            case 10:
                if (nDia >= 50)
                {
                    nHonor += 3200;
                    nDia -= 50;
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, nDia);
                    UserData.userInfo.resourcesSet(ResourcesName.famePoind, nHonor);
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("구매에 성공하였습니다."));
                }
                else
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("거래에 필요한 재화가 부족합니다."));
                }
                CLogicClients.Instance.simulate("user/charge/honor", HTTPMethod.POST, new Dictionary<string, string>() { { "goods", "" + 3200 }, { "price", "" + 50 } });
                break;
            case 11:
                if (nDia >= 300)
                {
                    nHonor += 20000;
                    nDia -= 300;
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, nDia);
                    UserData.userInfo.resourcesSet(ResourcesName.famePoind, nHonor);
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("구매에 성공하였습니다."));
                }
                else
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("거래에 필요한 재화가 부족합니다."));
                }
                CLogicClients.Instance.simulate("user/charge/honor", HTTPMethod.POST, new Dictionary<string, string>() { { "goods", "" + 20000 }, { "price", "" + 300 } });
                break;
            case 12:
                if (nDia >= 600)
                {
                    nHonor += 40000;
                    nDia -= 600;
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, nDia);
                    UserData.userInfo.resourcesSet(ResourcesName.famePoind, nHonor);
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("구매에 성공하였습니다."));
                }
                else
                {
                    PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("거래에 필요한 재화가 부족합니다."));
                }
                CLogicClients.Instance.simulate("user/charge/honor", HTTPMethod.POST, new Dictionary<string, string>() { { "goods", "" + 40000 }, { "price", "" + 600 } });
                break;
        }

        // Runs after every index, including unknown ones, so the shared resource data and the
        // on-screen labels show the local totals just written.
        SelsaTra.ResetPublicResource();
        ResLabel.labelUpdate();
    }

    /// <summary>
    /// Sends the event index to the presentGacha path. Success passes the raw code and body on
    /// unparsed, so the caller does its own JSON reading.
    /// </summary>
    public static void RequestEventGacha(string index, ApiDelegate success)
    {
        LWClientApi.api("user/shop/presentGacha/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.POST, new Dictionary<string, string>() { { "index", index } },
            (int code, string jsonString) =>
            {
                success(code, jsonString);
            },
            (int code, string jsonString) =>
            {
                // Checks the first character to tell a JSON error body from a plain one. A body
                // not starting with '{' shows the localized failure text followed by the code, so
                // code 500 appends "500".
                if (jsonString[0].Equals('{'))
                {
                    Dictionary<string, object> json = JsonParser.jsonReader(jsonString);

                    // Needs a non-null errCode before the switch; otherwise the raw body itself
                    // becomes the popup text.
                    if (json != null && json.ContainsKey("errCode") && json["errCode"] != null)
                    {
                        // Codes 1000, 1501 and 1522 to 1531 show localized in-code texts. Any
                        // other code falls back to the server's errMsg, which must then be
                        // present.
                        switch (json["errCode"].ToString())
                        {
                            case "1000":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("부적절한 인수입니다."));
                                break;

                            case "1501":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("키 값에 대한 대상이 없습니다."));
                                break;

                            case "1522":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("가챠이벤트 정보를 확인 중 에러가 발생했습니다."));
                                break;

                            case "1523":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("가챠아이템 정보를 확인 중 에러가 발생했습니다."));
                                break;

                            case "1524":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("이미 획득한 선물입니다."));
                                break;

                            case "1525":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("선물기한과 맞지 않는 요청입니다."));
                                break;

                            case "1526":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("무기 인덱스에 대한 시트정보를 받아오지 못했습니다."));
                                break;

                            case "1527":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("방어구 인덱스에 대한 시트정보를 받아오지 못했습니다."));
                                break;

                            case "1528":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("악세사리 인덱스에 대한 시트정보를 받아오지 못했습니다."));
                                break;

                            case "1529":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("추종자 인덱스에 대한 시트정보를 받아오지 못했습니다."));
                                break;

                            case "1530":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템 수량이 1보다 작을 수 없습니다."));
                                break;

                            case "1531":
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("선물 아이템 타입 에러"));
                                break;

                            default:
                                PublicPopup.okPopupOpen(json["errMsg"].ToString());
                                break;
                        }
                    }
                    else
                    {
                        PublicPopup.okPopupOpen(jsonString);
                        return;
                    }
                }
                else
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append(LanguageMgr._Instance.getInCodeLanguageString("요청에 실패하였습니다. error:"));
                    stringBuilder.Append(code);
                    PublicPopup.okPopupOpen(stringBuilder.ToString());
                }
            });
    }

    //쿠폰 등록하기
    public static void RequestCouponSend(string strCouponNum, ApiDelegate success)
    {
    }
}
