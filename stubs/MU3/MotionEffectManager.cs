// Stand-in for the game's MotionEffectManager, the component that its character prefabs carry. It
// keeps what the viewer sets; the game's motion effects are not rebuilt.
namespace MU3
{
    public class MotionEffectManager : UnityEngine.MonoBehaviour
    {
        public bool isAttached;
        public int attachmentMotionIndex;
        public void initialize() { }
    }
}
