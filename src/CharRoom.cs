using UnityEngine;

// 영웅 방: 아이콘으로 고른 영웅을 카메라가 비추고, 고르기를 풀면 처음 자리로 돌아간다.
// isLodgeView는 숙소(영웅 정보) 화면이 열려 있는지.
public class CharRoom : MonoBehaviour
{
    public static CharRoom my;
    public static bool isLodgeView;

    private Vector3 vecCamPos;
    private Quaternion quatCamRot;

    void Awake()
    {
        my = this;
    }

    void Start()
    {
        vecCamPos = Camera.main.transform.position;
        quatCamRot = Camera.main.transform.rotation;
    }

    void OnDestroy()
    {
        if (my == this)
            my = null;
    }

    public void cameraTargetView(Transform target)
    {
        Camera.main.transform.position = target.position + new Vector3(0f, 2f, -4f);
        Camera.main.transform.LookAt(target);
    }

    public void cameraTraReset()
    {
        Camera.main.transform.position = vecCamPos;
        Camera.main.transform.rotation = quatCamRot;
    }

    // 숙소 화면으로 넘어갈 때: 고른 영웅을 풀고 카메라를 되돌린다
    void charRemove()
    {
        if (RoomCharIcon.CurCharIcon != null && RoomCharIcon.CurCharIcon.TargetChar != null)
            RoomCharIcon.CurCharIcon.TargetChar.SendMessage("reRun");
        cameraTraReset();
    }
}
