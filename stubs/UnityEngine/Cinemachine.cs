// Stand-in for the camera-rig package the desk scene uses: virtual cameras, their extensions and
// the brain on the output camera. Written from the project's callers; not the package's own code.
namespace Cinemachine
{
    using UnityEngine;

    public struct CameraState
    {
        public Vector3 RawPosition;
        public Quaternion RawOrientation;
        public Quaternion OrientationCorrection;
    }

    public static class CinemachineCore
    {
        public enum Stage { Body, Aim, Noise, Finalize }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int Priority = 10;
    }

    public sealed class CinemachineVirtualCamera : CinemachineVirtualCameraBase { }

    public abstract class CinemachineExtension : MonoBehaviour
    {
        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage,
            ref CameraState state, float deltaTime);
    }

    [RequireComponent(typeof(Camera))]
    public sealed class CinemachineBrain : MonoBehaviour { }
}
