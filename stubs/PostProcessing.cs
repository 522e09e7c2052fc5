// Stand-in for Unity's post-processing stack: profiles and the behaviour are plain state, nothing is rendered.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            Object.DestroyImmediate(obj);
        }
    }
}
