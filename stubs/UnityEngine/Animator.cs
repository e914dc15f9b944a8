// Stand-in for UnityEngine.Animator: holds no controller, so it has no layers or states and plays nothing.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            return name.GetHashCode();
        }

        /// <summary>
        /// -1: no layer is found without a controller.
        /// </summary>
        public int GetLayerIndex(string layerName)
        {
            return -1;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        /// <summary>
        /// False: no state is found without a controller.
        /// </summary>
        public bool HasState(int layerIndex, int stateID)
        {
            return false;
        }

        public void Play(string stateName)
        {
        }

        public void SetBool(string name, bool value)
        {
        }
    }
}
