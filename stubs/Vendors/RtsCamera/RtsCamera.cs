// Stand-in for the RTS Camera scripts (RtsCamera, RtsCameraMouse) that drive the world map camera: the
// camera looks at a target point from Distance along its own forward axis, jumps or glides to points and
// can follow a transform.
using System;
using UnityEngine;

public class RtsCamera : MonoBehaviour
{
    public float Distance = 16f;
    private const float MinDistance = 4f;
    public float MaxDistance = 44f;
    private const float MoveDampening = 5f;

    /// <summary>
    /// Marks the point the camera looks at.
    /// </summary>
    public GameObject CameraTarget;

    /// <summary>
    /// True while the camera glides toward a point it was sent to.
    /// </summary>
    public bool moving { get; private set; }

    private Vector3 mLookAt;
    private Vector3 mGoal;
    private Transform mFollow;

    public void Init()
    {
        if (CameraTarget == null) CameraTarget = new GameObject("RtsCameraTarget");
        mLookAt = transform.position + transform.forward * Distance;
        mGoal = mLookAt;
        Apply();
    }

    public void JumpTo(Vector3 position, bool snap)
    {
        mFollow = null;
        mGoal = position;
        if (snap) mLookAt = position;
        moving = !snap;
        Apply();
    }

    public void AddToPosition(float dx, float dy, float dz)
    {
        mGoal += new Vector3(dx, dy, dz);
        mLookAt += new Vector3(dx, dy, dz);
        Apply();
    }

    public void Follow(Transform target, bool snap)
    {
        mFollow = target;
        if (target != null && snap) mLookAt = mGoal = target.position;
        Apply();
    }

    public void EndFollow()
    {
        mFollow = null;
    }

    /// <summary>
    /// Far is the largest distance, Near the smallest and Normal halfway between.
    /// </summary>
    public void SetCameraDistance(Enum distance)
    {
        switch (distance.ToString())
        {
            case "Far": Distance = MaxDistance; break;
            case "Near": Distance = MinDistance; break;
            default: Distance = (MinDistance + MaxDistance) * 0.5f; break;
        }
        Apply();
    }

    protected virtual void LateUpdate()
    {
        if (mFollow != null) mGoal = mFollow.position;
        if (mLookAt != mGoal)
        {
            mLookAt = Vector3.Lerp(mLookAt, mGoal, Mathf.Clamp01(Time.deltaTime * MoveDampening));
            if (Vector3.Distance(mLookAt, mGoal) < 0.01f) mLookAt = mGoal;
        }
        moving = mLookAt != mGoal;
        Apply();
    }

    private void Apply()
    {
        Distance = Mathf.Clamp(Distance, MinDistance, MaxDistance);
        if (CameraTarget != null) CameraTarget.transform.position = mLookAt;
        transform.position = mLookAt - transform.forward * Distance;
    }
}

/// <summary>
/// The mouse control of the RTS camera; its switches are read by the map's own touch handling.
/// </summary>
public class RtsCameraMouse : MonoBehaviour
{
    public bool AllowPan = true;
    public bool AllowZoom = true;
    public bool PanBreaksFollow = true;
    public float ZoomSpeed = 25f;
}
