// Stand-in for the FX kit's NcBillboard: keeps its object turned the way the main camera looks.
using UnityEngine;

public class NcBillboard : MonoBehaviour
{
    public enum AXIS_TYPE { AXIS_BACK }

    public AXIS_TYPE m_FrontAxis;

    void Update()
    {
        Camera cam = Camera.main;
        if (cam != null) transform.rotation = cam.transform.rotation;
    }
}
