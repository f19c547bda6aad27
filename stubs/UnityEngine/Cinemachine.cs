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

        internal void InvokePostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage,
            ref CameraState state, float deltaTime) => PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
    }

    [RequireComponent(typeof(Camera))]
    public sealed class CinemachineBrain : MonoBehaviour
    {
        /// <summary>The live virtual camera (enabled, highest Priority) drives this camera: its pose,
        /// then each enabled extension on it, stage by stage.</summary>
        void LateUpdate()
        {
            CinemachineVirtualCameraBase live = null;
            foreach (var vcam in FindObjectsOfType<CinemachineVirtualCameraBase>())
                if (vcam.enabled && (live == null || vcam.Priority > live.Priority)) live = vcam;
            if (live == null) return;
            var state = new CameraState
            {
                RawPosition = live.transform.position, RawOrientation = live.transform.rotation, OrientationCorrection = Quaternion.identity
            };
            foreach (CinemachineCore.Stage stage in System.Enum.GetValues(typeof(CinemachineCore.Stage)))
                foreach (var extension in live.GetComponents<CinemachineExtension>())
                    if (extension.enabled) extension.InvokePostPipelineStageCallback(live, stage, ref state, Time.deltaTime);
            transform.position = state.RawPosition;
            transform.rotation = state.RawOrientation * state.OrientationCorrection;
        }
    }
}
