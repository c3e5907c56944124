// Stand-in for the RuntimeTransformHandle asset (RuntimeHandle): a handle that a host drags to move, rotate or scale its target.
using UnityEngine;
using UnityEngine.Events;

namespace RuntimeHandle
{
    public enum HandleType
    {
        POSITION,
        ROTATION,
        SCALE
    }

    public class RuntimeTransformHandle : MonoBehaviour
    {
        public HandleType type = HandleType.POSITION;
        public Transform target;
        public Transform scaleTarget;
        public Camera handleCamera;
        public bool autoScale;
        public UnityEvent startedDraggingHandle = new UnityEvent();
        public UnityEvent endedDraggingHandle = new UnityEvent();

        public void SetHandleMode(HandleType handleType)
        {
            type = handleType;
        }

        // The host's entry: a mouse drag of the handle by delta (degrees about delta's axis when rotating).
        public void Drag(Vector3 delta)
        {
            startedDraggingHandle.Invoke();
            switch (type)
            {
                case HandleType.POSITION:
                    target.localPosition += delta;
                    break;

                case HandleType.ROTATION:
                    target.localRotation *= Quaternion.AngleAxis(delta.magnitude, delta);
                    break;

                case HandleType.SCALE:
                    scaleTarget.localScale += delta;
                    break;
            }
            endedDraggingHandle.Invoke();
        }
    }
}
