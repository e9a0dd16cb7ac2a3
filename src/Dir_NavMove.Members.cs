using UnityEngine;

// 목적지만 주면 걸어서 간다
internal partial class Dir_NavMove
{
    public void targetRun(Vector3 vecTarget)
    {
        targetRun(vecTarget, "Walk01");
    }
}
