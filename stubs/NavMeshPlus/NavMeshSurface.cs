// Stand-in for NavMeshPlus (2D NavMesh baking): a surface whose bake finishes at once; agents walk straight (UnityEngine.AI stand-in).
using UnityEngine;

namespace NavMeshPlus.Components
{
    public class NavMeshSurface : MonoBehaviour
    {
        public AsyncOperation BuildNavMeshAsync()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
