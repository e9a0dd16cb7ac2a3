using UnityEngine;

// 씬 빌더: 씬 파일 대신 각 씬의 루트 오브젝트와 게임 스크립트를, 스크립트가 Find로 찾는 자리에 만든다.
public static partial class Program
{
    static void RegisterScenes()
    {
        SceneRegistry.Register("LoginScene", BuildLoginScene);
    }

    static GameObject Node(Transform parent, string path)
    {
        return parent.Find(path).gameObject;
    }

    static void BuildLoginScene()
    {
        GameObject root = new GameObject("LoginScene");
        Node(root.transform, "UI Root/Intro").SetActive(false);
        Node(root.transform, "UI Root/NickName").SetActive(false);
    }
}
